namespace EasyStorage.Integration.Common.Shared.ImportEntity;

/// <summary>
/// An item that the ERP hands over for import, known to the integration server by its reference.
/// </summary>
public interface IImportEntity<TReference>
{
    TReference Reference { get; }
}

/// <summary>
/// One product line of an ERP document.
/// </summary>
public record DocumentLineImportEntity<TReference>(TReference Reference, string ProductReference, decimal Quantity)
    : IImportEntity<TReference>;
