-- Creates the empty mcASPNETDB database with its files in the site's App_Data folder; the installer
-- rewrites the C:\work\may0207\mc\ folder to the install folder.
CREATE DATABASE mcASPNETDB
ON PRIMARY (NAME = mcASPNETDB_Data, FILENAME = 'C:\work\may0207\mc\App_Data\mcASPNETDB_Data.mdf')
LOG ON (NAME = mcASPNETDB_Log, FILENAME = 'C:\work\may0207\mc\App_Data\mcASPNETDB_Log.ldf')
GO
