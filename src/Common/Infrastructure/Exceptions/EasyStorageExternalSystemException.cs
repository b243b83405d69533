namespace EasyStorage.Common.Infrastructure.Exceptions;

/// <summary>
/// An external system, such as the ERP, failed or refused the request.
/// </summary>
public class EasyStorageExternalSystemException : Exception
{
    public EasyStorageExternalSystemException(string message) : base(message)
    {
    }
}
