-- Detaches mcDB; the installer replaces the name to detach another database.
ALTER DATABASE mcDB SET SINGLE_USER WITH ROLLBACK IMMEDIATE
EXEC sp_detach_db 'mcDB'
