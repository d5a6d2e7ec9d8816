-- Attaches the mcASPNETDB data file that the install folder already holds.
CREATE DATABASE mcASPNETDB
ON (FILENAME = 'C:\work\may0207\mc\App_Data\mcASPNETDB_Data.mdf')
FOR ATTACH
GO
