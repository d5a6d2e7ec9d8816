-- Attaches the mcDB data file that the install folder already holds.
CREATE DATABASE mcDB
ON (FILENAME = 'C:\work\may0207\mc\App_Data\mcDB_Data.mdf')
FOR ATTACH
GO
