-- Stand-in for Optima's company database (SQL Server): only the tables and columns that the worker
-- reads, in schema CDN, with a few sample rows. Flags are integers, as in Optima.
DROP SCHEMA IF EXISTS CDN CASCADE;
CREATE SCHEMA CDN;

CREATE TABLE CDN.Kontrahenci (Knt_KntId int PRIMARY KEY, Knt_Kod varchar(50), Knt_Nazwa1 varchar(255));
-- Twr_Typ: 0 service, 1 product; Twr_Produkt: 1 for a product set built from components.
CREATE TABLE CDN.Towary (
    Twr_TwrId int PRIMARY KEY, Twr_Typ int NOT NULL, Twr_Produkt int NOT NULL DEFAULT 0,
    Twr_Kod varchar(50) NOT NULL, Twr_Nazwa varchar(255) NOT NULL, Twr_Opis text, Twr_NumerKat varchar(50),
    Twr_JM varchar(10) NOT NULL, Twr_WagaKG numeric(12, 4) NOT NULL DEFAULT 0,
    Twr_ProducentId int REFERENCES CDN.Kontrahenci, Twr_TwGGIDNumer int);
CREATE TABLE CDN.TwrEan (TwE_TwrId int NOT NULL REFERENCES CDN.Towary, TwE_EAN varchar(50) NOT NULL, TwE_Domyslny int NOT NULL);
-- TwG_GIDTyp -16 marks a product group.
CREATE TABLE CDN.TwrGrupy (TwG_GIDTyp int NOT NULL, TwG_GIDNumer int NOT NULL, TwG_Nazwa varchar(255));
CREATE TABLE CDN.TwrReceptury (TwR_TwrId int NOT NULL REFERENCES CDN.Towary, TwR_SkladnikId int NOT NULL REFERENCES CDN.Towary, TwR_Ilosc numeric(12, 4) NOT NULL);
CREATE TABLE CDN.DefAtrybuty (DeA_DeAId int PRIMARY KEY, DeA_Kod varchar(50) NOT NULL);
CREATE TABLE CDN.TwrAtrybuty (TwA_TwrId int NOT NULL REFERENCES CDN.Towary, TwA_DeAId int NOT NULL REFERENCES CDN.DefAtrybuty, TwA_WartoscTxt varchar(255));
-- The values of a list attribute, and the list values that documents hold.
CREATE TABLE CDN.DefAtrElem (DAE_DAEId int PRIMARY KEY, DAE_DeAId int NOT NULL REFERENCES CDN.DefAtrybuty, DAE_Wartosc varchar(255) NOT NULL);
-- TrN_TypDokumentu: 301 FZ, 303 PW, 306 WZ, 307 PZ, 308 RO.
CREATE TABLE CDN.TraNag (TrN_TrNID int PRIMARY KEY, TrN_TypDokumentu int NOT NULL, TrN_NumerPelny varchar(50) NOT NULL);
CREATE TABLE CDN.TraElem (TrE_TrEID int PRIMARY KEY, TrE_TrNID int NOT NULL REFERENCES CDN.TraNag, TrE_TwrId int NOT NULL REFERENCES CDN.Towary, TrE_Ilosc numeric(12, 4) NOT NULL);
CREATE TABLE CDN.DokAtrybuty (DAt_TrNID int NOT NULL REFERENCES CDN.TraNag, DAt_DeAId int NOT NULL REFERENCES CDN.DefAtrybuty, DAt_DAEId int NOT NULL REFERENCES CDN.DefAtrElem);
CREATE TABLE CDN.Magazyny (Mag_MagId int PRIMARY KEY, Mag_Symbol varchar(20) NOT NULL);
CREATE TABLE CDN.TwrIlosci (TwI_TwrId int NOT NULL REFERENCES CDN.Towary, TwI_MagId int NOT NULL REFERENCES CDN.Magazyny, TwI_Ilosc numeric(12, 4) NOT NULL);

INSERT INTO CDN.Kontrahenci VALUES (1, 'CERAMIKA', 'Ceramika Bolesławiec');
INSERT INTO CDN.TwrGrupy VALUES (-16, 10, 'Naczynia'), (-16, 11, 'Spożywcze'), (-20, 12, 'Not a product group');
INSERT INTO CDN.Towary VALUES
    (1, 1, 0, 'KUB-01', 'Kubek 300 ml', 'Kubek ceramiczny', 'K-300', 'szt', 0.35, 1, 10),
    (2, 1, 0, 'TAL-01', 'Talerz płaski', NULL, NULL, 'szt', 0.5, NULL, 10),
    (3, 0, 0, 'MONTAZ', 'Usługa montażu', NULL, NULL, 'godz', 0, NULL, NULL),
    (4, 1, 0, 'MAKA-1', 'Mąka pszenna', NULL, NULL, 'kg', 1, NULL, 11),
    (5, 1, 1, 'ZEST-OB', 'Zestaw obiadowy', NULL, NULL, 'szt', 0, NULL, NULL),
    (6, 1, 1, 'ZEST-PR', 'Zestaw prezentowy', NULL, NULL, 'opak', 1.4, NULL, 12);
INSERT INTO CDN.TwrEan VALUES
    (1, '5901234123457', 1), (1, '5901234123464', 0), (1, '5901234123471', 0),
    (2, '5900000000022', 1), (4, '5900000000046', 1), (6, '5900000000060', 1);
INSERT INTO CDN.TwrReceptury VALUES (5, 1, 2), (5, 2, 2), (6, 1, 1), (6, 4, 1);
INSERT INTO CDN.DefAtrybuty VALUES (1, 'WMS_ZESTAW_JAKO_TOWAR'), (2, 'WMS_AKCJA');
INSERT INTO CDN.TwrAtrybuty VALUES (6, 1, 'TAK'), (5, 1, 'NIE');
INSERT INTO CDN.Magazyny VALUES (1, 'MAG'), (2, 'SKLEP'), (3, 'HURT');
INSERT INTO CDN.TwrIlosci VALUES (1, 1, 4), (1, 2, 0), (1, 3, 20), (2, 1, 7.6), (4, 1, 10), (4, 3, 5);
INSERT INTO CDN.DefAtrElem VALUES (1, 2, 'WYSLIJ'), (2, 2, 'POMIN');
INSERT INTO CDN.TraNag VALUES
    (100, 301, 'FZ/1/2026'), (101, 307, 'PZ/1/2026'), (102, 307, 'PZ/2/2026'), (103, 303, 'PW/1/2026'),
    (104, 306, 'WZ/1/2026'), (105, 308, 'RO/1/2026'), (106, 306, 'WZ/2/2026');
INSERT INTO CDN.TraElem VALUES
    (1, 100, 1, 10), (2, 100, 2, 5), (3, 101, 4, 20), (4, 102, 1, 1), (5, 103, 1, 1),
    (6, 104, 1, 2), (7, 105, 2, 1), (8, 106, 4, 3);
INSERT INTO CDN.DokAtrybuty VALUES (100, 2, 1), (101, 2, 1), (102, 2, 2), (103, 2, 1), (104, 2, 1), (105, 2, 1);
