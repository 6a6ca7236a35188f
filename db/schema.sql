-- LPWAS database schema, SQL Server dialect. lpwas.sh loads it into a new database through the
-- SQL Server stand-in (stubs/SqlServer), which rewrites IDENTITY, BIT, NVARCHAR and getdate().
-- Column order counts where the code reads "A.*" by position: in tblWASActivation, Projectname
-- and Keytype come before MaxTries.

CREATE TABLE tblUser (
    idUser int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Username nvarchar(50) NOT NULL,
    Password nvarchar(40) NULL,
    Firstname nvarchar(50) NULL,
    Lastname nvarchar(50) NULL,
    Alias nvarchar(50) NULL,
    eMail nvarchar(255) NULL,
    IsAdministrator bit NOT NULL DEFAULT 0,
    ViewAndModify bit NOT NULL DEFAULT 0,
    Tools bit NOT NULL DEFAULT 0,
    CreateKeys bit NOT NULL DEFAULT 0,
    Reports bit NOT NULL DEFAULT 0,
    IsActive bit NOT NULL DEFAULT 1,
    ChangePassword bit NOT NULL DEFAULT 1,
    Language nvarchar(20) NULL,
    DateFormat nvarchar(10) NULL,
    GridFontSize nvarchar(10) NULL,
    GridRowCount int NULL,
    DisplayFieldsWASActivation nvarchar(255) NULL,
    DisplayFieldsWASRequest nvarchar(255) NULL,
    ReportGenTimeout int NULL,
    DefaultProject nvarchar(50) NULL,
    LastLogin datetime NULL,
    Created datetime NULL DEFAULT getdate(),
    CreatedBy nvarchar(50) NULL,
    Modified datetime NULL,
    ModifiedBy nvarchar(50) NULL
)
GO

CREATE TABLE tblWASActivation (
    idWASActivation int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Projectname nvarchar(50) NOT NULL,
    ModuleID nvarchar(50) NULL,
    Keytype int NOT NULL,
    Entrykey nvarchar(255) NULL,
    IsLocked bit NOT NULL DEFAULT 0,
    Tries int NOT NULL DEFAULT 0,
    MaxTries int NULL,
    CheckLicenceDays int NULL DEFAULT 0,
    ExternalGroup nvarchar(50) NULL,
    ExternalID nvarchar(50) NULL,
    Notice nvarchar(max) NULL,
    Created datetime NULL DEFAULT getdate(),
    CreatedBy nvarchar(50) NULL,
    Modified datetime NULL,
    ModifiedBy nvarchar(50) NULL
)
GO

CREATE TABLE tblWASRequest (
    idWASRequest int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Projectname nvarchar(50) NULL,
    LicenceID nvarchar(50) NULL,
    eMail nvarchar(255) NULL,
    TheKey nvarchar(255) NULL,
    FileVersion int NULL,
    FileDate datetime NULL,
    LPVersion nvarchar(50) NULL,
    Customername nvarchar(255) NULL,
    OEMname nvarchar(100) NULL,
    Hostname nvarchar(100) NULL,
    RunNo int NULL,
    ModuleID nvarchar(50) NULL,
    IPAddress nvarchar(50) NULL,
    RequestTime datetime NULL,
    Requesttype int NULL,
    Result int NULL,
    Created datetime NULL DEFAULT getdate()
)
GO

CREATE TABLE tblInstCode (
    idInstCode int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    idxWASRequest int NOT NULL,
    Code int NOT NULL,
    InstCode nvarchar(100) NULL
)
GO

CREATE TABLE tblHistory (
    idHistory int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    idxWASRequest int NULL,
    idxWASActivation int NULL,
    Result int NULL,
    Active bit NOT NULL DEFAULT 1,
    Created datetime NULL DEFAULT getdate()
)
GO

CREATE TABLE tblAnswer (
    idAnswer int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    idxWASRequest int NOT NULL,
    SentKey nvarchar(max) NULL,
    Created datetime NULL DEFAULT getdate()
)
GO

CREATE TABLE tblToAcknowledge (
    idToAcknowledge int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    AckType int NOT NULL,
    idxHistory int NULL,
    idxWASActivation int NULL,
    idxWASRequest int NULL,
    Created datetime NULL DEFAULT getdate()
)
GO

CREATE TABLE tblCustomerInfo (
    idCustomerInfo int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    idxWASActivation int NULL,
    CompanyName nvarchar(255) NULL,
    FirstName nvarchar(100) NULL,
    LastName nvarchar(100) NULL,
    Salutation nvarchar(50) NULL,
    AcademicTitle nvarchar(50) NULL,
    JobTitle nvarchar(100) NULL,
    StreetAddress1 nvarchar(255) NULL,
    StreetAddress2 nvarchar(255) NULL,
    ZIP nvarchar(20) NULL,
    City nvarchar(100) NULL,
    State nvarchar(100) NULL,
    Country nvarchar(100) NULL,
    Phone1 nvarchar(50) NULL,
    Phone2 nvarchar(50) NULL,
    Language nvarchar(50) NULL,
    WebAddress nvarchar(255) NULL,
    Newsletter1 bit NOT NULL DEFAULT 0,
    Newsletter2 bit NOT NULL DEFAULT 0,
    Newsletter3 bit NOT NULL DEFAULT 0,
    Newsletter4 bit NOT NULL DEFAULT 0,
    Customer1 nvarchar(255) NULL,
    Customer2 nvarchar(255) NULL,
    EntryKey nvarchar(255) NULL,
    Projectname nvarchar(50) NULL,
    eMail nvarchar(255) NULL,
    Created datetime NULL DEFAULT getdate()
)
GO

-- Licence value sets (LicenseView.aspx): set -> groups (Grouptype) -> parts (Parttype) -> values.
-- Grouptype (LPConstants.LPLVSGroup): 1 configuration, 2 licence data, 3 module (LVGName its name).
-- Parttype (LPConstants.LPLVSPart): 1 licence, 2 keys, 3 licence data, 4 users.
CREATE TABLE tblLicValueSet (
    idLicValueSet int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    LVSName nvarchar(255) NULL
)
GO

CREATE TABLE tblLVSActivation (
    idLVSActivation int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    idxLicValueSet int NOT NULL,
    idxWASActivation int NOT NULL
)
GO

CREATE TABLE tblLicValueGroup (
    idLicValueGroup int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    idxLicValueSet int NOT NULL,
    Grouptype int NOT NULL,
    LVGName nvarchar(255) NULL
)
GO

CREATE TABLE tblLicValuePart (
    idLicValuePart int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    idxLicValueGroup int NOT NULL,
    Parttype int NOT NULL
)
GO

CREATE TABLE tblLicValue (
    idLicValue int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    idxLicValuePart int NOT NULL,
    LVToken nvarchar(100) NOT NULL,
    LVValue nvarchar(1000) NULL,
    LVChangeValue nvarchar(1000) NULL
)
GO

-- Captions and order of the visible values; Projectname '*' serves every project without rows.
CREATE TABLE tblLVSCtrl (
    idLVSCtrl int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Projectname nvarchar(50) NOT NULL,
    Grouptype int NOT NULL,
    Parttype int NOT NULL,
    Token nvarchar(100) NOT NULL,
    Caption nvarchar(255) NULL,
    IsVisible bit NOT NULL DEFAULT 1,
    Sortorder int NOT NULL DEFAULT 0
)
GO

-- The first login as supervisor (empty password) forces a new password.
INSERT INTO tblUser (Username, Password, Firstname, Lastname, Alias, eMail, IsAdministrator, ViewAndModify,
    Tools, CreateKeys, Reports, IsActive, ChangePassword, Language, DateFormat, GridFontSize, GridRowCount,
    DisplayFieldsWASActivation, DisplayFieldsWASRequest, ReportGenTimeout, DefaultProject, CreatedBy)
VALUES ('supervisor', '', 'Supervisor', 'Supervisor', 'supervisor', '', 1, 1, 1, 1, 1, 1, 1, 'en', 'DD/MM/YYYY',
    '10pt', 50, '39;35;37;36;46;85;70;89', '100;38;45;47;97;46;85;68;69;39', 15, '', 'supervisor')
GO
