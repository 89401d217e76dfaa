using BraveNor.Utilities;
using System.IO;

namespace DralaNo
{
    /// <summary>
    /// Writes byte content to a folder path, creating the folder first when it is missing.
    /// </summary>
    public static class DocumentStorageUtil
    {
        /// <summary>
        /// If the part of the path is not exist, it will be created.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="netWorkPath"></param>
        /// <param name="fileName"></param>
        public static bool WriteDocument(byte[] content, string netWorkPath, string fileName,out string fullPath)
        {
            //Write Document
            {
                string writtenFilePath = string.Empty;

                writtenFilePath = System.IO.Path.Combine(netWorkPath, fileName);
                // The folder check and creation run before the connection below is opened, so they
                // use the current credentials.
                if (!Directory.Exists(netWorkPath))
                {
                    Directory.CreateDirectory(netWorkPath);


                }

                // The write happens inside the connection scope, which is disposed after the bytes
                // are written.
                using (ConnectNetwork.NegotiateServerConnection(netWorkPath, false, false))
                {
                    System.IO.File.WriteAllBytes(writtenFilePath, content);
                    fullPath = writtenFilePath;
                }


            }
            
            // Returns true whenever it returns; failures surface as exceptions, not as false.
            return true;
        }
    }
}
