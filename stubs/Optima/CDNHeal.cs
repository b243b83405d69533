// Stand-in for Optima's COM API (CDNHeal): document categories, kept for the life of the process.
using System.Runtime.InteropServices;
using CDNBase;

namespace CDNHeal;

public class Kategorie : ItemCollection<Kategoria>
{
    private static readonly List<Kategoria> Saved = new();

    /// <summary>
    /// Finds a saved category by a filter of the form Kat_KodSzczegol='code'.
    /// </summary>
    public object this[string filter]
    {
        get
        {
            var code = filter[(filter.IndexOf('\'') + 1)..filter.LastIndexOf('\'')].Replace("''", "'");
            lock (Saved)
            {
                return Saved.FirstOrDefault(c => c.Kod == code)
                    ?? throw new COMException($"No category matches {filter}.");
            }
        }
    }

    internal void Save()
    {
        lock (Saved)
        {
            foreach (var category in Items.Except(Saved).ToList())
            {
                Saved.Add(category);
                Console.Error.WriteLine($"Optima stand-in saved category '{category.Kod}'");
            }
        }
    }
}

public class Kategoria
{
    public string? Kod { get; set; }
}
