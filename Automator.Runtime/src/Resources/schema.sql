-- Creates the table that keeps solutions and workflows in the database.
IF OBJECT_ID(N'dbo.Documents', N'U') IS NULL
CREATE TABLE dbo.Documents
(
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Name nvarchar(255) NOT NULL,
    XmlData nvarchar(max) NOT NULL,
    DocumentType nvarchar(50) NOT NULL
);
