// Stand-in for Optima's COM API (CDNBase): the application, login and session that the worker calls.
// Optima is the host program; this lets the worker's code run where Optima is not installed.
using System.Runtime.InteropServices;
using CDNHeal;
using CDNHlmn;

namespace CDNBase;

public interface ICollection
{
    object AddNew(object? option = null);
}

/// <summary>
/// A collection whose AddNew makes a new, unsaved item.
/// </summary>
public class ItemCollection<T> : ICollection where T : new()
{
    internal List<T> Items { get; } = new();

    public object AddNew(object? option = null)
    {
        var item = new T();
        Items.Add(item);
        return item;
    }
}

public interface ILogin
{
    AdoSession CreateSession();
}

public class ApplicationClass
{
    public string Version => "2026.2";

    public void LockApp(int mode, int timeout, params object[] options)
    {
    }

    public void UnlockApp()
    {
    }

    public int IsSubscriptionKeyTypeForCompany(string login, string companyName) => 0;

    public ILogin Login(string login, string password, string companyName, params object[] options)
    {
        if (string.IsNullOrEmpty(login))
        {
            throw new COMException("Operator login is empty.");
        }

        return new OperatorLogin();
    }

    public ILogin LoginSubscription(string login, string password, string companyName, params object[] options) =>
        Login(login, password, companyName);

    private class OperatorLogin : ILogin
    {
        public AdoSession CreateSession() => new();
    }
}

public class AdoSession
{
    private readonly List<object> _created = new();

    public object CreateObject(string progId, object? option = null)
    {
        object created = progId switch
        {
            "CDN.DokumentyHaMag" => new DokumentyHaMag(),
            "CDN.Kategorie" => new Kategorie(),
            _ => throw new COMException($"Unknown ProgId '{progId}'.")
        };
        _created.Add(created);
        return created;
    }

    /// <summary>
    /// Stores the new categories, and the new documents that hold lines, of this session.
    /// </summary>
    public void Save()
    {
        foreach (var created in _created)
        {
            (created as Kategorie)?.Save();
            (created as DokumentyHaMag)?.Save();
        }
    }
}
