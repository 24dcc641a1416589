-- Schemat bazy biblioteki i_KurierUPS (Microsoft SQL Server): tabele, widoki i procedury,
-- które czyta i zapisuje biblioteka, z danymi startowymi.

CREATE TABLE [dbo].[__UPS_Przesylki] (
    id_przesylki int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    id_user int NULL,
    PrzesylkaDo nvarchar(500) NULL,
    WysylkaZ nvarchar(500) NULL,
    Sender xml NULL,
    Receiver xml NULL,
    TypUslugi nvarchar(50) NULL,
    TypOpakowania nvarchar(50) NULL,
    DeklarowanaWartosc money NULL,
    KwotaPobrania money NULL,
    NrPrzesylki nvarchar(50) NULL,
    NrReferencyjny1 nvarchar(50) NULL,
    NrReferencyjny2 nvarchar(50) NULL,
    IlePaczek int NULL,
    Waga decimal(18,2) NULL,
    CzyPowiadomienieEmail bit NOT NULL DEFAULT (0),
    CzyPotwierdzenieDoreczenia bit NOT NULL DEFAULT (0),
    CzyCOD bit NOT NULL DEFAULT (0),
    CzyDostarczanieWSoboty bit NOT NULL DEFAULT (0),
    CzyZwrotDokumentu bit NOT NULL DEFAULT (0),
    Platnik nvarchar(50) NULL,
    DataUtworzenia datetime NOT NULL DEFAULT (GETDATE())
);
GO

CREATE TABLE [dbo].[__UPS_Paczki] (
    id_przesylki int NOT NULL,
    Lp int NOT NULL,
    Etykieta image NULL,
    NrMonitorowania nvarchar(50) NULL,
    CONSTRAINT [PK___UPS_Paczki] PRIMARY KEY (id_przesylki, Lp)
);
GO

CREATE TABLE [dbo].[__UPS_Przesylki_Powiazania] (
    id_przesylki int NOT NULL,
    id_kh int NOT NULL,
    id_dokumentu int NOT NULL
);
GO

CREATE TABLE [dbo].[__UPS_Kraje] (
    id_kraju int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Kod char(2) NOT NULL,
    Opis nvarchar(50) NULL,
    Nazwa nvarchar(50) NULL,
    Aktywny bit NOT NULL DEFAULT (1)
);
GO

CREATE TABLE [dbo].[__UPS_TypyOpakowania] (
    id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Value] nvarchar(10) NOT NULL,
    [Description] nvarchar(100) NULL,
    Active bit NOT NULL DEFAULT (1)
);
GO

CREATE TABLE [dbo].[__UPS_Uslugi] (
    id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Value] nvarchar(10) NOT NULL,
    [Description] nvarchar(100) NULL,
    Active bit NOT NULL DEFAULT (1)
);
GO

-- Dane własnej firmy (nadawcy), jeden wiersz
CREATE TABLE [dbo].[__UPS_Podmiot] (
    NazwaPelna nvarchar(200) NULL,
    Adres nvarchar(200) NULL,
    Kod nvarchar(10) NULL,
    Miasto nvarchar(100) NULL,
    Kraj nvarchar(50) NULL,
    Telefon nvarchar(50) NULL,
    Email nvarchar(100) NULL
);
GO

CREATE VIEW [dbo].[vKraje] AS
    SELECT Kod, Nazwa FROM [dbo].[__UPS_Kraje];
GO

CREATE VIEW [dbo].[__UPS_Wyslane] AS
    SELECT P.id_przesylki, W.id_dokumentu AS id_wz, P.id_user, P.PrzesylkaDo, P.WysylkaZ, P.TypUslugi, P.TypOpakowania,
           P.DeklarowanaWartosc, P.KwotaPobrania, P.NrPrzesylki, P.NrReferencyjny1, P.NrReferencyjny2, P.IlePaczek, P.Waga,
           P.CzyPowiadomienieEmail, P.CzyPotwierdzenieDoreczenia, P.CzyCOD, P.CzyDostarczanieWSoboty, P.CzyZwrotDokumentu, P.Platnik
    FROM [dbo].[__UPS_Przesylki] AS P
    LEFT JOIN [dbo].[__UPS_Przesylki_Powiazania] AS W ON W.id_przesylki = P.id_przesylki;
GO

CREATE PROCEDURE [dbo].[__UPS_DajDanePodmiotu]
    @NazwaPelna varchar(50) OUTPUT,
    @Adres varchar(50) OUTPUT,
    @Kod varchar(50) OUTPUT,
    @Miasto varchar(50) OUTPUT,
    @Kraj varchar(50) OUTPUT,
    @Telefon varchar(50) OUTPUT,
    @Email varchar(50) OUTPUT
AS
BEGIN
    SELECT @NazwaPelna = NazwaPelna, @Adres = Adres, @Kod = Kod, @Miasto = Miasto, @Kraj = Kraj, @Telefon = Telefon, @Email = Email
    FROM [dbo].[__UPS_Podmiot];
END
GO

CREATE PROCEDURE [dbo].[__UPS_DajPrzesylki]
    @DataOd datetime,
    @DataDo datetime
AS
BEGIN
    SELECT id_przesylki, id_user, PrzesylkaDo, WysylkaZ, TypUslugi, TypOpakowania, DeklarowanaWartosc, KwotaPobrania,
           NrPrzesylki, NrReferencyjny1, NrReferencyjny2, IlePaczek, Waga, Platnik, DataUtworzenia
    FROM [dbo].[__UPS_Przesylki]
    WHERE DataUtworzenia BETWEEN @DataOd AND @DataDo;
END
GO

INSERT INTO [dbo].[__UPS_Podmiot] (NazwaPelna, Adres, Kod, Miasto, Kraj, Telefon, Email)
    VALUES (N'Hurtownia Żuraw Sp. z o.o.', N'ul. Długa 15', N'80-831', N'Gdańsk', N'Polska', N'+48 58 301 22 33', N'wysylka@zuraw.pl');
GO

INSERT INTO [dbo].[__UPS_Kraje] (Kod, Opis, Nazwa, Aktywny) VALUES
    ('PL', N'Poland', N'Polska', 1),
    ('DE', N'Germany', N'Niemcy', 1),
    ('CZ', N'Czech Republic', N'Czechy', 1),
    ('SK', N'Slovakia', N'Słowacja', 1),
    ('GB', N'United Kingdom', N'Wielka Brytania', 1),
    ('US', N'United States', N'Stany Zjednoczone', 0);
GO

INSERT INTO [dbo].[__UPS_TypyOpakowania] ([Value], [Description], Active) VALUES
    ('01', N'UPS Letter', 1),
    ('02', N'Customer Supplied Package', 1),
    ('03', N'Tube', 1),
    ('04', N'PAK', 1),
    ('21', N'UPS Express Box', 1),
    ('24', N'UPS 25KG Box', 1),
    ('25', N'UPS 10KG Box', 1),
    ('30', N'Pallet', 1);
GO

INSERT INTO [dbo].[__UPS_Uslugi] ([Value], [Description], Active) VALUES
    ('07', N'UPS Worldwide Express', 1),
    ('08', N'UPS Worldwide Expedited', 1),
    ('11', N'UPS Standard', 1),
    ('54', N'UPS Worldwide Express Plus', 1),
    ('65', N'UPS Saver', 1);
GO
