/*
 * Reads Optima document headers and lines for purchase and sale exports. ExportDocumentLines first
 * resolves the WMS action attribute and value ids, each by its own lookup. It then runs one query
 * that joins headers, lines and document attributes, and maps each row to a line entity whose
 * reference the caller builds from the document id and number. FindDocumentId looks up a document
 * by its full number within the given types. Both methods build the type filter as an IN list of
 * numbered parameters.
 */
using Dapper;
using EasyStorage.Integration.Common.Shared.ImportEntity;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Database;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Enum;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Administration.Dictionary.ES.Services;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Shared.Services.Export;

/// <summary>
/// What purchases and sales share: Optima's documents of the given kinds.
/// </summary>
public class DocumentExportService
{
    private readonly DbConnectionFactory _dbConnectionFactory;
    private readonly IOptimaESActionDictionaryService _optimaESActionDictionaryService;

    public DocumentExportService(DbConnectionFactory dbConnectionFactory, IOptimaESActionDictionaryService optimaESActionDictionaryService)
    {
        _dbConnectionFactory = dbConnectionFactory;
        _optimaESActionDictionaryService = optimaESActionDictionaryService;
    }

    /// <summary>
    /// One import entity per product line of the documents after the last imported one whose WMS
    /// action attribute holds the value with the given text.
    /// </summary>
    public async Task<List<IImportEntity<TReference>>> ExportDocumentLines<TReference>(
        string connectionString,
        int lastImportedDocumentId,
        string wmsActionAttributeName,
        string wmsActionValueText,
        Func<int, string, TReference> documentReference,
        params DocumentTypeEnum[] documentTypes)
    {
        // The attribute lookups run before the query and throw if the name or value text is
        // unknown, so no export runs with a misspelled setting.
        var parameters = new DynamicParameters(new
        {
            lastImportedDocumentId,
            attributeId = _optimaESActionDictionaryService.GetWmsAttributeId(connectionString, wmsActionAttributeName),
            valueId = _optimaESActionDictionaryService.GetWmsActionValue(connectionString, wmsActionAttributeName, wmsActionValueText)
        });
        // The types become @documentType0, @documentType1 and so on; an empty type list gives IN
        // (NULL), which matches no document.
        var types = parameters.AddList("documentType", documentTypes.Select(t => (int)t));

        using var connection = _dbConnectionFactory.Create(connectionString);
        // Only the type list is spliced into the SQL text, and it contains nothing but parameter
        // names; the values stay as parameters.
        var lines = await connection.QueryAsync<(int TrN_TrNID, string TrN_NumerPelny, int TrE_TwrId, decimal TrE_Ilosc)>($@"
            SELECT n.TrN_TrNID, n.TrN_NumerPelny, e.TrE_TwrId, e.TrE_Ilosc
            FROM CDN.TraNag n
            JOIN CDN.TraElem e ON e.TrE_TrNID = n.TrN_TrNID
            JOIN CDN.DokAtrybuty a ON a.DAt_TrNID = n.TrN_TrNID AND a.DAt_DeAId = @attributeId AND a.DAt_DAEId = @valueId
            WHERE n.TrN_TypDokumentu IN {types} AND n.TrN_TrNID > @lastImportedDocumentId
            ORDER BY n.TrN_TrNID, e.TrE_TrEID", parameters);

        // Rows arrive ordered by document id and then line id, so each document's lines stay
        // together and in order; a document with three lines yields three entities that share one
        // reference.
        return lines
            .Select(l => (IImportEntity<TReference>)new DocumentLineImportEntity<TReference>(
                documentReference(l.TrN_TrNID, l.TrN_NumerPelny), l.TrE_TwrId.ToString(), l.TrE_Ilosc))
            .ToList();
    }

    /// <summary>
    /// The id of the document of one of the given kinds with this full number, or null.
    /// </summary>
    public async Task<int?> FindDocumentId(string connectionString, string documentNumber, params DocumentTypeEnum[] documentTypes)
    {
        var parameters = new DynamicParameters(new { documentNumber });
        var types = parameters.AddList("documentType", documentTypes.Select(t => (int)t));

        using var connection = _dbConnectionFactory.Create(connectionString);
        return await connection.QueryFirstOrDefaultAsync<int?>(
            $"SELECT TrN_TrNID FROM CDN.TraNag WHERE TrN_NumerPelny = @documentNumber AND TrN_TypDokumentu IN {types}", parameters);
    }
}
