/*
 * Turns database product rows into stock product import entities for one page of results. The rows
 * from the database service are grouped into one entry per product, using the fields that describe
 * the product itself. Each group is then turned into a single entity. Its barcodes, manufacturer
 * entries, default barcode and category are picked out of the group's rows. Unit strings are
 * translated to measurement unit symbols through a fixed map, and weights are converted from
 * kilograms to grams.
 */
using EasyStorage.Common.Modules.Stock.MeasurementUnit;
using EasyStorage.Integration.Common.Modules.Stock.Product;
using EasyStorage.Integration.Common.Modules.Stock.Shared;
using EasyStorage.Integration.Common.Shared.ImportEntity;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Models;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Services.Db;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Services.Export
{
    public class ProductExportService
    {
        private readonly ProductDbService _productDbService;

        /// <summary>
        /// Lookup from the stored unit string to a measurement unit symbol. It uses the default
        /// case-sensitive string comparer, so a key such as "KG" would miss and fall back to the
        /// each symbol. Several keys share the ProductEach symbol.
        /// </summary>
        private readonly Dictionary<string, string> _measurementUnitMap = new Dictionary<string, string>
        {
            { "godz", MeasurementUnits.ProductEach.Symbol },
            { "kg", MeasurementUnits.WeightKilogram.Symbol },
            { "litr", MeasurementUnits.VolumeLitre.Symbol },
            { "m", MeasurementUnits.SizeMetre.Symbol },
            { "mkw", MeasurementUnits.ProductSquareMeter.Symbol },
            { "opak", MeasurementUnits.ProductEach.Symbol },
            { "szt", MeasurementUnits.ProductEach.Symbol },
        };

        public ProductExportService(ProductDbService productDbService)
        {
            _productDbService = productDbService;
        }

        /// <summary>
        /// Fetches one page of rows and returns one entity per product group that has a non-blank
        /// code and name.
        /// </summary>
        public async Task<IEnumerable<IImportEntity<StockItemImportEntityReference>>> ExportProducts(
            string connectionString,
            int pageNumber,
            int pageSize,
            int lastImportedProductId,
            string wmsProductSetAsProductAttributeName,
            string wmsProductSetAsProductAttributeValue,
            List<int> exactProductIds)
        {
            return (
                await _productDbService.Get(
                    connectionString,
                    pageNumber * pageSize,
                    pageSize,
                    lastImportedProductId,
                    wmsProductSetAsProductAttributeName,
                    wmsProductSetAsProductAttributeValue,
                    exactProductIds
                )
            )
                .GroupBy(
                    p => new
                    {
                        p.Twr_TwrId,
                        p.Twr_Kod,
                        p.Twr_Nazwa,
                        p.Twr_Opis,
                        p.Knt_Kod,
                        p.Knt_Nazwa1,
                        p.TwG_GIDNumer,
                        p.TwG_Nazwa,
                        p.Twr_JM
                    }
                )
                .ToList()
                .Where(p => !String.IsNullOrWhiteSpace(p.Key.Twr_Kod) && !String.IsNullOrWhiteSpace(p.Key.Twr_Nazwa))
                .Select(
                    p => new StockProductImportEntity(
                        p.Key.Twr_TwrId,
                        p.Key.Twr_Kod,
                        p.Key.Twr_Nazwa,
                        p.Key.Twr_Opis ?? String.Empty,
                        p.Where(e => !e.TwE_Domyslny && !String.IsNullOrEmpty(e.TwE_EAN))
                            .Select(
                                b => new ProductAdditionalBarcodeImport(
                                    b.TwE_EAN,
                                    default
                                )
                            )
                            .ToList(),
                        p.Where(e => !String.IsNullOrWhiteSpace(e.Twr_NumerKat))
                            .Select(
                                pm => new ProductManufacturerImportEntity(
                                    pm.Twr_NumerKat,
                                    pm.Knt_Kod,
                                    pm.Knt_Nazwa1
                                )
                            )
                            .Distinct()
                            .ToList(),
                        p.Where(pr => pr.TwE_Domyslny)
                            .Select(
                                barcode => new ProductBarcodeImportEntity(
                                    barcode.TwE_EAN ?? String.Empty,
                                    GetWeightInGrams(
                                        p
                                            .Where(prod => prod.TwE_Domyslny)
                                            .FirstOrDefault()
                                    ),
                                    _measurementUnitMap.GetValueOrDefault(
                                        p.Key.Twr_JM,
                                        MeasurementUnits.ProductEach.Symbol
                                    ),
                                    null
                                )
                            )
                            .FirstOrDefault(),
                        p.Key.TwG_GIDNumer != null
                            ? new ProductCategoryImportEntity(
                                p.Key.TwG_GIDNumer.ToString()
                            )
                            : null
                    )
                )
                .ToList();
        }

        /// <summary>
        /// Converts the row's kilogram weight to grams, so 1.25 becomes 1250. A null row gives 0.
        /// </summary>
        decimal GetWeightInGrams(ProductWithAdditionalBarcodeDbModel productWithAdditionalBarcodeDbModel)
        {
            if (productWithAdditionalBarcodeDbModel != null)
            {
                return productWithAdditionalBarcodeDbModel.Twr_WagaKG * 1000;
            }

            return 0.0M;
        }
    }
}
