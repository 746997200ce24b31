/*
 * Sends file existence checks, reads, writes and deletes through a single isolated-storage store
 * scoped to the current user and application. Every method reaches that store through the IO
 * property, which opens it on first use. Each open and delete first calls
 * EnforceDirectoryStructure with the same path.
 */
using System.IO;
using System.IO.IsolatedStorage;

namespace Reactor.Content
{
    public static class ReactorIO
    {

        static IsolatedStorageFile reactorStorage;
        public static IsolatedStorageFile IO
        {
            get {
                
                // The store is opened once and reused by every later call.
                if (reactorStorage == null)
                {

                    reactorStorage = IsolatedStorageFile.GetUserStoreForApplication();
                }
                return reactorStorage; }    
        }

        public static bool FileExists(string file)
        {
            return IO.FileExists(file);
        }

        public static void EnforceDirectoryStructure(string filePath)
        {
          
        }

        public static FileStream ReadFile(string file)
        {
            ReactorIO.EnforceDirectoryStructure(file);
            
            return IO.OpenFile(file, FileMode.OpenOrCreate, FileAccess.Read);
        }

        public static FileStream WriteFile(string file)
        {
            ReactorIO.EnforceDirectoryStructure(file);
            // Create truncates an existing file, so no old bytes stay after the new data.
            return IO.OpenFile(file, FileMode.Create, FileAccess.Write);
        }


        public static void DeleteFile(string file)
        {
            ReactorIO.EnforceDirectoryStructure(file);

            IO.DeleteFile(file);

        }
    }
}
