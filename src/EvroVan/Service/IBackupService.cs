/*
 * Pushes progress to the server, restores it from there, or resets all data.
 */
namespace EvroVan.Service
{
    public interface IBackupService
    {
        void BackupToServer();

        void RecoverFromServer();

        void ResetAllData();
    }
}
