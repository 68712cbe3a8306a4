using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace NSClassNet
{
    /// <summary>
    /// Static helpers that wrap FtpWebRequest for one FTP command each. Every call opens a new
    /// request with the given server and credentials, and reports its outcome through Message and
    /// Status, where "0" means done and "1" means failed.
    /// </summary>
    public class FTP
    {
        public static bool Upload(
            string SourceFileName,
            string DestinationFolder,
            string SaveAsFileName,
            string ftpServerIP,
            string ftpUserID,
            string ftpPassword,
            ref string Message,
            ref string Status,
            ref long UploadSize)
        {
            // Reset before the try, so that a failed call leaves the progress counter at zero
            // rather than at a value from an earlier call.
            UploadSize = 0;
            FileStream ObjStream = null;
            Stream ObjRequestStream = null;
            try
            {
                // FileInfo does not open the file. A missing source only fails later, at Length or
                // OpenRead, and that lands in the catch.
                var ObjFileInf = new FileInfo(SourceFileName);
                ////Here I am specifying the File name With Destination Path using the FTP URL
                var ObjUri = new Uri("ftp://" + ftpServerIP + "/" + DestinationFolder + "/" + SaveAsFileName);
                var ObjWebRequest = (FtpWebRequest) WebRequest.Create(ObjUri);
                ////Method to be used for Uploding the file
                ////You can also use WebRequestMethods.Ftp.UploadFileWithUniqueName for generating a unique name for the file
                ObjWebRequest.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                // Each upload closes its control connection when the request completes, instead of
                // leaving it pooled for reuse.
                ObjWebRequest.KeepAlive = false;
                ObjWebRequest.Method = WebRequestMethods.Ftp.UploadFile;
                // Binary mode sends the bytes unchanged, so line endings in text files are not
                // rewritten during transfer.
                ObjWebRequest.UseBinary = true;
                ////To specify the Size of the file upload
                ObjWebRequest.ContentLength = ObjFileInf.Length;
                ////Here I am creating a chunk of from the total file
                const int intBuffLength = 2048;
                var ByteBuffer = new byte[intBuffLength];
                ////Here using the FileStream to read the file
                ObjStream = ObjFileInf.OpenRead();
                ////It is different from normal stream because it just creates a stream and using this stream we are transferring the file to the FTP server
                ObjRequestStream = ObjWebRequest.GetRequestStream();

                ////Here I am reading the file if there is no data into it then I would know that I have
                ////read the complete file and would go out of the loop
                ////Read the contents of the file into the Buffer
                var intByteChunk = ObjStream.Read(ByteBuffer, 0, intBuffLength);
                // Read returns 0 only at end of file, so a zero-length source writes nothing and
                // still reaches the success path.
                while (intByteChunk != 0)
                {
                    ////Write the contents of the Byte to the request stream
                    ObjRequestStream.Write(ByteBuffer, 0, intByteChunk);
                    ////I am updating the byte chunk so that the progress can be increased further
                    intByteChunk = ObjStream.Read(ByteBuffer, 0, intBuffLength);
                    ////used to monitor the progress of the File Upload to FTP Server
                    UploadSize = UploadSize + ByteBuffer.Length;
                    // The counter adds the full buffer size each time, not the count actually
                    // read, so it can run past the file size. It is clamped here. Example: a
                    // 5000-byte file gives 2048, then 4096, then 6144, which is clamped to 5000.
                    if (UploadSize > ObjFileInf.Length)
                        UploadSize = ObjFileInf.Length;
                }

                // Closing the request stream is what completes the STOR on the server side. The
                // server's reply is never requested with GetResponse.
                ObjRequestStream.Close();
                ObjStream.Close();
                ObjStream.Dispose();
                // Success is reported only after both streams have been closed.
                Status = "0";
                Message = "Готово!";
                return true;
            }
            catch (Exception ex)
            {
                // The streams opened so far are closed on failure too.
                if (ObjStream != null) ObjStream.Close();
                try { if (ObjRequestStream != null) ObjRequestStream.Close(); } catch { }
                Status = "1";
                Message = ex.Message;
                return false;
            }
        }

        ////************************************************* Downloading Files ********************************************************
        /// <summary>
        ///     It enables User to Download the file from the specified server.
        /// </summary>
        public static string Download(
            string FileName,
            string Source,
            string Destination,
            string ftpServerIP,
            string ftpUserID,
            string ftpPassword,
            ref Label Message,
            ref Label Status,
            ref long TotalSize,
            ref long DownloadSize)
        {
            ////In this example you specify what is to be Downloaded and from where it is to be Downloaded.
            var ObjUri = new Uri("ftp://" + ftpServerIP + "/" + Source + "/" + FileName);

            // The URI is built before the try, so a malformed server or path throws to the caller
            // instead of being reported through the labels.
            FileStream ObjFileStream = null;
            try
            {
                // The SIZE request uses a backslash separator while the RETR URI uses "/". If SIZE
                // fails, GetFileSize returns 0 and writes its own error to the labels, and the
                // download still continues.
                TotalSize = GetFileSize(Source + @"\" + FileName, ftpServerIP, ftpUserID, ftpPassword, ref Message,
                    ref Status);
                ////Creating a file on the Local Hard drive
                ////The file would be created at the destination specified and its name would be as specified in FileName Variable
                ObjFileStream = new FileStream(Destination + @"\" + FileName, FileMode.Create);
                ////Here ObjUri is the Uri value which was assigned above
                FtpWebRequest ObjWebRequest;
                // The local file is created (or truncated) before the server is contacted. A
                // failed RETR therefore leaves a file behind, which the catch block tries to
                // delete.
                ObjWebRequest = (FtpWebRequest) WebRequest.Create(ObjUri);
                ////To specify the command to be sent to the server. 
                ObjWebRequest.Method = WebRequestMethods.Ftp.DownloadFile;
                ////To specify the type of connection with the server.
                ////If set to true the connection will be closed after the request is completed
                ////If set to false the connection is kept alive after the request is completed.
                ObjWebRequest.KeepAlive = true;
                ////No proxy for the Web request. 
                ObjWebRequest.Proxy = null;
                ObjWebRequest.UseBinary = true;
                ////Use passive transfer for files
                // Passive mode makes the client open the data connection, which works better
                // through client-side firewalls and NAT.
                ObjWebRequest.UsePassive = true;
                ////To specify the user name and password that would be associated with the request
                ObjWebRequest.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                // GetResponse throws a WebException on FTP errors such as a missing file, and
                // control then goes to the catch block.
                var ObjWebResponse = (FtpWebResponse) ObjWebRequest.GetResponse();
                var ObjResponseStream = ObjWebResponse.GetResponseStream();
                ////intbyteRead is an int value which stores the number of bytes that have been read from the Buffer 
                ////The total bytes read after a given read operation is added to the value that was present in intTotalByte Read 
                DownloadSize = 0;

                ////By each time we will Download the file in the chunks of 2048 bytes 
                const int intByteLength = 2048;
                int iByteRead;
                ////Creating a Buffer for reading the data from the stream
                var ByteBuffer = new byte[intByteLength];
                // Priming read. The loop ends when Read returns 0 at the end of the stream.
                iByteRead = ObjResponseStream.Read(ByteBuffer, 0, intByteLength);
                while (iByteRead > 0)
                {
                    ////Writing the Bytes to the File which is there on the Local Hard Drive 
                    ObjFileStream.Write(ByteBuffer, 0, iByteRead);
                    ////Now update the status of the Bytes Read from the file on the FTP server 
                    iByteRead = ObjResponseStream.Read(ByteBuffer, 0, intByteLength);
                    // Like the upload counter, this adds whole buffers, so it can overshoot. It is
                    // overwritten once the loop ends.
                    DownloadSize = DownloadSize + ByteBuffer.Length;
                }

                // The final progress value is the number of bytes written, also when the SIZE
                // request failed.
                DownloadSize = ObjFileStream.Length;
                ObjResponseStream.Close();
                ObjFileStream.Close();
                ObjWebResponse.Close();
                ObjResponseStream.Dispose();
                ObjFileStream.Dispose();
                Status.Text = "0";
                Message.Text = "Готово!";
                return "";
            }
            catch (Exception exc)
            {
                // Closes and removes the partial or empty local file so that a failed download
                // leaves nothing behind.
                if (ObjFileStream != null) ObjFileStream.Close();
                if (File.Exists(Destination + @"\" + FileName))
                {
                    try
                    {
                        File.Delete(Destination + @"\" + FileName);
                    }
                    catch
                    {
                        // A delete failure is ignored. Pumping the message queue keeps the UI
                        // responsive, and the file stays in place.
                        Application.DoEvents();
                    }
                }

                Status.Text = "1";
                Message.Text = exc.Message;
                return exc.Message;
            }
        }

        ////************************************* Getting the List of files from the FTP Server ****************************************
        /// <summary>
        ///     Return an array which contains the list of files in the FTP Directory.
        /// </summary>
        public string[] GetFileList(
            string ftpServerIP,
            string ftpUserID,
            string ftpPassword,
            ref Label Message,
            ref Label Status)
        {
            // Lists the server root with NLST and returns one entry per line. On failure it shows
            // a message box and returns null.
            try
            {
                var builder = new StringBuilder();
                ////You can also specify that what all files are to be retrived and the path where they would be retrived.
                ////In this the full path needs to be specified.
                ////e.g. path like ftp://localhost/Test/*.txt
                var ObjWebRequest = WebRequest.Create(new Uri("ftp://" + ftpServerIP + "/")) as
                    FtpWebRequest;

                ////Set values for the Request object properties.
                ObjWebRequest.UseBinary = true;
                ObjWebRequest.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                // NLST returns bare names only, one per line.
                ObjWebRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                var Response = ObjWebRequest.GetResponse();
                var streamReader = new StreamReader(Response.GetResponseStream());
                string c;
                c = streamReader.ReadLine();
                while (c != null)
                {
                    builder.Append(c);
                    builder.Append("\n");
                    c = streamReader.ReadLine();
                }

                // Drops the trailing newline so Split produces no empty last element. An empty
                // listing gives an empty array.
                if (builder.Length > 0) builder.Remove(builder.ToString().LastIndexOf('\n'), 1);
                streamReader.Close();
                Response.Close();
                Status.Text = "0";
                Message.Text = "Готово!";
                return builder.Length > 0 ? builder.ToString().Split('\n') : new string[0];
            }
            catch (Exception ex)
            {
                // This method alone shows a modal box on error, in addition to setting the labels.
                MessageBox.Show(ex.Message);
                Status.Text = "1";
                Message.Text = ex.Message;
                return null;
            }
        }

        ////********************************** Deleting the Files on the FTP Server ****************************************************
        /// <summary>
        ///     Lets the user delete the selected file from the FTP Server.
        /// </summary>
        public static void Delete(
            string fileName,
            string ftpServerIP,
            string ftpUserID,
            string ftpPassword,
            ref string Message,
            ref string Status)
        {
            // Deletes a file with DELE. Status is "0" on success; on failure it is "1" and the
            // exception text goes to Message.
            try
            {
                // fileName is a path relative to the server root. It may include folders separated
                // by "/".
                var URI = "ftp://" + ftpServerIP + "/" + fileName;
                ////Create an instance of the Web Request 
                var ObjWebRequest =
                    (FtpWebRequest) WebRequest.Create(new Uri(URI));

                ////Pass the Credentials for the FTP Access
                ObjWebRequest.Credentials = new NetworkCredential(ftpUserID, ftpPassword);

                ////Close the connection
                ObjWebRequest.KeepAlive = false;

                ////Tell the Web request what is to be performed. 
                ObjWebRequest.Method = WebRequestMethods.Ftp.DeleteFile;

                ////Create a response to store the message received on deleting a file
                // GetResponse throws when the server refuses DELE, for example when the file is
                // missing or access is denied.
                var ObjFtpWebResponse = (FtpWebResponse) ObjWebRequest.GetResponse();

                ////Get the response stream to look for the response
                var Datastream = ObjFtpWebResponse.GetResponseStream();
                var sr = new StreamReader(Datastream);
                // The server's response body is read and then discarded.
                sr.ReadToEnd();
                sr.Close();
                Datastream.Close();
                ObjFtpWebResponse.Close();
                Status = "0";
            }
            catch (Exception ex)
            {
                Status = "1";
                Message = ex.Message;
            }
        }

        ////********************************** Getting Size of the Files on the FTP Server ****************************************************
        /// <summary>
        ///     Determines the size of the File on the FTP Server.
        /// </summary>
        public static long GetFileSize(
            string filename,
            string ftpServerIP,
            string ftpUserID,
            string ftpPassword,
            ref Label Message,
            ref Label Status)
        {
            ////Setting the URI for the Request i.e. full path of the File Name and FTP Server on which it resides.
            var uri = new Uri("ftp://" + ftpServerIP + "/" + filename);
            ////A new instance of the WebRequest is created.
            FtpWebRequest ObjWebRequest;
            // Stays 0 when the request fails, so callers cannot tell a failure from an empty file
            // by the return value alone.
            long filesize = 0;

            // Asks the server for a file size with SIZE and returns it in bytes. On failure it
            // returns 0 and writes the error to the labels.
            try
            {
                ObjWebRequest = (FtpWebRequest) WebRequest.Create(uri);
                ////Specifying the command to be sent to the FTP Server
                ObjWebRequest.Method = WebRequestMethods.Ftp.GetFileSize;
                ////Specifies if the connection with the server needs to be closed. By setting the KeepAlive to true we are not closing the connection
                ObjWebRequest.KeepAlive = true;
                ////Use a proxy for the Web request. We are overriding this. Not specifying this (Making it as null) would mean that there is a delay at the client's end when he is accessing the FTP server and is has no proxy server.
                ObjWebRequest.Proxy = null;
                ObjWebRequest.UseBinary = true;
                ////Accepts a Boolean value used to determine whether we should make the transfer of the files in Active / Passive format.
                ObjWebRequest.UsePassive = true;
                ////Passing in the Credentials for the FTP Server
                ObjWebRequest.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                // For SIZE requests, FtpWebResponse.ContentLength holds the size the server
                // reported.
                var ObjFtpWebResponse = (FtpWebResponse) ObjWebRequest.GetResponse();
                var Datastream = ObjFtpWebResponse.GetResponseStream();
                ////Getting the Content Length of the File i.e. its size. The same typecasted in the long value
                filesize = ObjFtpWebResponse.ContentLength;
                Datastream.Close();
                ObjFtpWebResponse.Close();
                Status.Text = "0";
                Message.Text = "Готово!";
            }
            catch (Exception exc)
            {
                Status.Text = "1";
                Message.Text = exc.Message;
            }

            return filesize;
        }

        ////******************************************* Renaming Files *****************************************************************
        /// <summary>
        ///     Enables the user to Rename the requested file on the FTP Server.
        /// </summary>
        /// <param name="currentFilename">The file name which needs to be changed.</param>
        /// <param name="newFilename">The new name of the file.</param>
        public void Rename(
            string currentFilename,
            string newFilename,
            string ftpServerIP,
            string ftpUserID,
            string ftpPassword,
            ref Label Message,
            ref Label Status)
        {
            // Renames with the RENAME method. RenameTo takes the new name, which is interpreted
            // relative to the current file's directory on the server.
            try
            {
                var ObjWebRequest = (FtpWebRequest) WebRequest.Create(new Uri("ftp://" + ftpServerIP + "/" +
                                                                              currentFilename));
                ////Assigning the FTP's Command to be executed to the Method property of the Request object
                ObjWebRequest.Method = WebRequestMethods.Ftp.Rename;
                ////The new file name 
                ObjWebRequest.RenameTo = newFilename;
                ObjWebRequest.UseBinary = true;
                ObjWebRequest.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                var ObjResponse = (FtpWebResponse) ObjWebRequest.GetResponse();
                var ObjResponseStream = ObjResponse.GetResponseStream();
                ObjResponseStream.Close();
                ObjResponse.Close();
                Status.Text = "0";
                Message.Text = "Готово!";
            }
            catch (Exception exc)
            {
                Status.Text = "1";
                Message.Text = exc.Message;
            }
        }

        /// <summary>
        /// Creates a directory with MKD. Status is "0" on success and "1" with the error text on
        /// failure. If the directory already exists, the server's refusal reaches the catch block.
        /// </summary>
        public void MakeDir(
            string dirName,
            string ftpServerIP,
            string ftpUserID,
            string ftpPassword,
            ref Label Message,
            ref Label Status)
        {
            try
            {
                var ObjWebRequest =
                    (FtpWebRequest) WebRequest.Create(new Uri("ftp://" + ftpServerIP + "/" + dirName));
                ////Get the method information from the System.Net.WebRequestMethods.Ftp Class.
                ObjWebRequest.Method = WebRequestMethods.Ftp.MakeDirectory;
                ObjWebRequest.UseBinary = true;
                ObjWebRequest.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                var ObjResponse = (FtpWebResponse) ObjWebRequest.GetResponse();
                var ObjResponseStream = ObjResponse.GetResponseStream();
                ObjResponseStream.Close();
                ObjResponse.Close();
                Status.Text = "0";
                Message.Text = "Готово!";
            }
            catch (Exception exc)
            {
                Status.Text = "1";
                Message.Text = exc.Message;
            }
        }

        ////******************************* Getting the List of files with the Details from the FTP Server ***************************
        /// <summary>
        ///     Return an array which contains the detailed list of files in the FTP Directory.
        /// </summary>
        public string[] GetFilesDetailList(
            string ftpServerIP,
            string ftpUserID,
            string ftpPassword,
            ref Label Message,
            ref Label Status)
        {
            // Same approach as GetFileList, but with LIST. The line format depends on the server
            // (Unix-style or DOS-style), and no parsing is done here.
            try
            {
                var builder = new StringBuilder();
                var ObjWebRequest = WebRequest.Create(new Uri("ftp://" + ftpServerIP + "/")) as
                    FtpWebRequest;
                ////Passing the Credentails to the FTP Server
                ObjWebRequest.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                ////Instead of using NLST to only get the files and folders list it would be better to use the LIST which would give the detailed explanation
                ObjWebRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                var ObjWebResponse = ObjWebRequest.GetResponse();
                var ObjStreamReader = new StreamReader(ObjWebResponse.GetResponseStream());
                ////StreamReader Object would help in reading the data from the FTP Directory
                string Str;
                Str = ObjStreamReader.ReadLine();
                while (Str != null)
                {
                    builder.Append(Str);
                    builder.Append("\n");
                    Str = ObjStreamReader.ReadLine();
                }

                ////The above would give the list of the files. We just need to return the array which can be displayed over the listview.
                if (builder.Length > 0) builder.Remove(builder.ToString().LastIndexOf("\n"), 1);
                ObjStreamReader.Close();
                ObjWebResponse.Close();
                Status.Text = "0";
                Message.Text = "Готово!";
                return builder.Length > 0 ? builder.ToString().Split('\n') : new string[0];
            }
            catch (Exception exc)
            {
                Status.Text = "1";
                Message.Text = exc.Message;
                return null;
            }
        }
    }
}
