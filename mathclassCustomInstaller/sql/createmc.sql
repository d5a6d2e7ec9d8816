-- Creates the empty mcDB database with its files in the site's App_Data folder; the installer
-- rewrites the C:\work\may0207\mc\ folder to the install folder.
CREATE DATABASE mcDB
ON PRIMARY (NAME = mcDB_Data, FILENAME = 'C:\work\may0207\mc\App_Data\mcDB_Data.mdf')
LOG ON (NAME = mcDB_Log, FILENAME = 'C:\work\may0207\mc\App_Data\mcDB_Log.ldf')
GO
