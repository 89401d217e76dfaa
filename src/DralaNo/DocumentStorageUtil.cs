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
                // The folder check, creation and write happen inside the connection scope, which is
                // disposed after the bytes are written. The connection is probed on the path's root,
                // which exists before the folder does.
                using (ConnectNetwork.NegotiateServerConnection(System.IO.Path.GetPathRoot(netWorkPath), false, false))
                {
                    if (!Directory.Exists(netWorkPath))
                    {
                        Directory.CreateDirectory(netWorkPath);


                    }

                    System.IO.File.WriteAllBytes(writtenFilePath, content);
                    fullPath = writtenFilePath;
                }


            }
            
            // Returns true whenever it returns; failures surface as exceptions, not as false.
            return true;
        }
    }
}
