// Stand-in for Optima's COM API (CDNHlmn): warehouse documents. Saving numbers a document and writes
// what Optima would hold to standard error; nothing is written to the company database.
using CDNBase;
using CDNHeal;

namespace CDNHlmn;

public class DokumentyHaMag : ItemCollection<DokumentHaMag>
{
    internal void Save()
    {
        foreach (var document in Items.Where(d => d.NumerPelny == null && d.Lines.Items.Count > 0))
        {
            document.Store();
        }
    }
}

public class DokumentHaMag
{
    private static readonly Dictionary<int, string> Kinds = new() { [303] = "PW", [304] = "RW", [312] = "MM" };
    private static readonly Dictionary<string, int> Counts = new();

    internal ItemCollection<ElementHaMag> Lines { get; } = new();

    public int Rodzaj { get; set; }
    public int TypDokumentu { get; set; }
    public int Bufor { get; set; }
    public int PodID { get; set; }
    public int PodmiotTyp { get; set; }
    public string? Uwagi { get; set; }
    public int MagazynZrodlowyID { get; set; }
    public int MagazynDocelowyID { get; set; }
    public Kategoria? Kategoria { get; set; }
    public ICollection Elementy => Lines;
    public string? NumerPelny { get; private set; }

    internal void Store()
    {
        var kind = Kinds.GetValueOrDefault(TypDokumentu, TypDokumentu.ToString());
        lock (Counts)
        {
            Counts[kind] = Counts.GetValueOrDefault(kind) + 1;
            NumerPelny = $"{kind}/{Counts[kind]}/{DateTime.Now.Year}";
        }

        var lines = Lines.Items.Select(l => $"product {l.TowarID} x {l.Ilosc} in warehouse {l.MagID}");
        Console.Error.WriteLine(
            $"Optima stand-in saved {kind} {NumerPelny}: source warehouse {MagazynZrodlowyID}, destination warehouse {MagazynDocelowyID}, " +
            $"buffer {Bufor}, category '{Kategoria?.Kod}', comment '{Uwagi}', lines: {string.Join("; ", lines)}");
    }
}

public class ElementHaMag
{
    public int TowarID { get; set; }
    public int MagID { get; set; }
    public double Ilosc { get; set; }
}
