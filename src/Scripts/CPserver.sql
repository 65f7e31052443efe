-- Schema of the CPserver reference database; the build packs it into Scripts\CPserver.dacpac.
CREATE TABLE [dbo].[Users]
(
    [UserLogin] NVARCHAR(256) NOT NULL PRIMARY KEY,
    [Pwd] NVARCHAR(256) NOT NULL,
    [CompId] NVARCHAR(50) NOT NULL,
    [Name] NVARCHAR(256) NOT NULL,
    [Tel] NVARCHAR(50) NOT NULL,
    [Email] NVARCHAR(256) NOT NULL,
    [Role] INT NOT NULL
);
GO

-- RETURNs 9 when the user is added, 10 when the login is already there.
CREATE PROCEDURE [dbo].[UserCreate]
    @UserLogin NVARCHAR(256),
    @pwd NVARCHAR(256),
    @CompId NVARCHAR(50),
    @Name NVARCHAR(256),
    @Tel NVARCHAR(50),
    @Email NVARCHAR(256),
    @Role INT
AS
BEGIN
    SET NOCOUNT ON;
    IF EXISTS (SELECT 1 FROM [dbo].[Users] WHERE [UserLogin] = @UserLogin)
        RETURN 10;
    INSERT INTO [dbo].[Users] ([UserLogin], [Pwd], [CompId], [Name], [Tel], [Email], [Role])
    VALUES (@UserLogin, @pwd, @CompId, @Name, @Tel, @Email, @Role);
    RETURN 9;
END
GO

-- Gives a Windows account read access to this database. RETURNs 5 when its login can't be made,
-- 2 when its database user can't be made or made a reader, 0 when done.
CREATE PROCEDURE [dbo].[CreateASreader]
    @UserLogin NVARCHAR(256)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @sql NVARCHAR(MAX);
    IF SUSER_ID(@UserLogin) IS NULL
    BEGIN
        BEGIN TRY
            SET @sql = N'CREATE LOGIN ' + QUOTENAME(@UserLogin) + N' FROM WINDOWS';
            EXEC (@sql);
        END TRY
        BEGIN CATCH
            RETURN 5;
        END CATCH
    END
    BEGIN TRY
        IF USER_ID(@UserLogin) IS NULL
        BEGIN
            SET @sql = N'CREATE USER ' + QUOTENAME(@UserLogin) + N' FOR LOGIN ' + QUOTENAME(@UserLogin);
            EXEC (@sql);
        END
        SET @sql = N'ALTER ROLE [db_datareader] ADD MEMBER ' + QUOTENAME(@UserLogin);
        EXEC (@sql);
    END TRY
    BEGIN CATCH
        RETURN 2;
    END CATCH
    RETURN 0;
END
GO
