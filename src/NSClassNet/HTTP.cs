/*
 * Downloads files over HTTP with WebClient, checks the server size with a HEAD request in
 * GetFileSize and, in the instance path, checks a TTH hash of the result. The instance overload
 * with ref arguments does the work: it polls the asynchronous download every 300 ms and reports
 * progress through its ref parameters. The other instance overload runs it on a task while keeping
 * the UI responsive. The static overload instead writes progress and a status code into
 * caller-supplied WinForms controls, which it shares with its static event handlers through the
 * Glob fields. GET fetches a page as a string, and UrlEncode builds form-style encoded text.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.ComponentModel;

namespace NSClassNet
{
	internal class HTTP
    {
        /// <summary>
        /// Set by the static HTTPDownLoadFile and read by the static progress and completion
        /// handlers. Each call overwrites them, so they always describe the most recent download
        /// started through that overload.
        /// </summary>
        public static ProgressBar GlobProgress;
        public static Label GlobLog;
        public static Label GlobStatus;
        public static string GlobDestination;
        public static Uri GlobSource;

        /// <summary>
        /// These instance handlers take ref parameters so that the lambdas in the ref download
        /// overload can write progress into captured locals that its polling loop reads. Sizes are
        /// shown in whole kilobytes by integer division, so 1536 bytes shows as 1.
        /// </summary>
        private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e, ref string HTTPLog, ref long CurrentDL, ref long TotalDL)
        {
            HTTPLog = String.Format("Загружено: {0} Кбайт / {1} Кбайт", e.BytesReceived / 1024, e.TotalBytesToReceive / 1024);
            CurrentDL = e.BytesReceived;
            TotalDL = e.TotalBytesToReceive;
        }

        /// <summary>
        /// Upload counterpart of the handler above, with the same kilobyte rounding.
        /// </summary>
        private void webClient_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e, ref string HTTPLog, ref long CurrentUL, ref long TotalUL)
        {
            HTTPLog = String.Format("Передано: {0} Кбайт / {1} Кбайт", e.BytesSent / 1024, e.TotalBytesToSend / 1024);
            CurrentUL = e.BytesSent;
            TotalUL = e.TotalBytesToSend;
        }

        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e, ref bool IsComplete)
        {
            IsComplete = true;
        }

        /// <summary>
        /// Reading e.Result throws when the upload failed, so the catch stores the error message
        /// instead. Either way IsComplete is set last, so a waiter sees the result before the flag.
        /// </summary>
        private void webClient_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e, ref bool IsComplete, ref string Result)
        {
            try
            {
                Result = e.Result;
            }
            catch
            {
                Result = e.Error.Message;
            }
            IsComplete = true;
        }

        internal string CheckURL(string Destination)
        {
            if (Destination == "") 
                return "";

            if (Destination.Substring(Destination.Length - 1, 1) != "/")
                Destination = Destination + "/";

			return Destination;
		}
        
        /// <summary>
        /// Returns true with the response body in Result, or false with the exception message in
        /// Result. Any failure, including an HTTP error status, lands in the catch.
        /// </summary>
        internal bool GET(string URL, ref string Result)
        {
            //Изначально не работает без http(s). Должен ли быть http или https - зависит от протокола сервера.
            //Если тут указан http, а сервер принимает только https - запрос не пройдёт.
            ServicePointManager.Expect100Continue = true;
            // ServicePointManager settings are process-wide, so these lines also apply to every
            // later request in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

            // Line breaks are stripped so that a URL read from a multi-line source still parses.
            URL = URL.Replace("\r\n", "");
            WebClient client = new WebClient();
            client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
            // A null proxy sends the request directly, bypassing the system proxy.
            client.Proxy = null;
            client.Encoding = Encoding.UTF8;

            try
            {
                Result = client.DownloadString(URL);
                return true;
            }
            catch (Exception ex)
            {
                Result = ex.Message;
                return false;
            }
        }
       
        /// <summary>
        /// Runs the ref overload on a worker task and pumps UI messages every 300 ms until the task
        /// has completed. Returns the worker's result, or false if it threw.
        /// </summary>
        public bool HTTPDownLoadFile(Uri uri, string Destination, string TTH)
        {
            // Flag is captured by the task lambda, so it carries the worker's result out. It stays
            // false if the worker never sets it.
            bool Flag = false;
            try
            {
                NSClassFile.Log.SaveLog("L", "NSClassNet_HTTP_HTTPDownLoadFile: Загрузка файла: " + uri.ToString(), "NSClassNet");
                long CurDL = 0;
                string Log = "";
                bool Status = false;
                long CurTotalDL = 0;


                // The worker runs on a fresh HTTP instance. Its progress and log values go into
                // locals here that nothing else reads.
                Task DLT = new Task(() =>
                {
                    Flag = new HTTP().HTTPDownLoadFile(uri, Destination, ref CurDL, ref CurTotalDL, TTH, ref Log, ref Status);

                });
                DLT.Start();
                // While the task runs, the loop sleeps 300 ms and then pumps pending window
                // messages, so the calling form keeps repainting and answering input.
                Thread.Sleep(300);
                while (!DLT.IsCompleted)
                {
                    Thread.Sleep(300);
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                NSClassFile.Log.SaveLog("E", "NSClassNet_HTTP_HTTPDownLoadFile: Произошла ошибка при загрузке файла: " + uri.ToString() + ": " + ex.Message, "NSClassNet");
            };

            return Flag;
		}
		
		public bool HTTPDownLoadFile(Uri Source, String Dest, ref long CurDL, ref long WFS, string TTH, ref string Log, ref bool IsComplete)
		{
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            
            bool DLComplete = false;
			IsComplete = false;
			CurDL=0;
			WFS=0;
			// Log is treated as a prefix: each message is written as the text it held on entry
			// plus the new status.
			String TempLog = Log;
			long CurrentDL = 0;
			long CurTotalDL = 0;
			String HTTPLog = "";
			WebClient client = new WebClient();
			client.Proxy=null;
			long fs = 0; 
			
			try
			{
				// With a TTH given, an existing file whose hash matches is accepted without any
				// network request. A file that differs is deleted first, and if it cannot be
				// deleted the call fails rather than download over it.
				if (TTH != "")
				{
					if (File.Exists(Dest))
					{
						if (NSClassFile.TTH.GetTTH(Dest) == TTH)
						{
							Log = TempLog + "Файл уже скачан";
							IsComplete = true;
							return true;
						}
						else
						{
							try{File.Delete(Dest);}catch(Exception delex){NSClassFile.Log.SaveLog("E", "Не удалось удалить файл "+Dest+": "+delex.Message, "NSClassNet");};
							if (File.Exists(Dest))
							{
								Log = TempLog + "Не удалось удалить существующий файл. Файл открыт в другой программе или занят. Загрузка невозможна.";
								NSClassFile.Log.SaveLog("E", Log, "NSClassNet");
								IsComplete = true;
								return false;
							}
						}
					}
				}
				// The local size is compared with the server size below to decide whether to
				// download. It is taken after a file with another TTH has been deleted.
				fs = NSClassFile.File.GetFileSize(Dest);
                // GetFileSize returns 0 when the HEAD request fails or the file is empty, and -1
                // when the server sends no length.
                WFS = GetFileSize(Source);

                // A zero size is logged as an error, but the download is still attempted below.
                if (WFS == 0)
                {
                    Log = TempLog + "Нет файла " + Source + " на сервере, или он пустой или сервер недоступен. Но всё равно пробуем скачать...";
                    NSClassFile.Log.SaveLog("E", Log, "NSClassNet");
                    IsComplete = true;
                };
			}
			catch(Exception ex)
			{
				Log = TempLog + "Произошла ошибка при загрузке файла " + Source + ": " + ex.Message;
				NSClassFile.Log.SaveLog("E", Log, "NSClassNet");
				return false;
			}
			
			try
			{
			// The download runs whenever the local size differs from the server size, including a
			// server size of 0 or -1. Equal sizes end the call with "no download needed".
			if (((WFS > 0) || (WFS < 1)) & (fs != WFS))
			{
				// The lambdas pass captured locals by ref, so the handlers update HTTPLog,
				// CurrentDL, CurTotalDL and DLComplete, which the loop below reads.
				client.DownloadProgressChanged += (s, e) => webClient_DownloadProgressChanged(s, e, ref HTTPLog, ref CurrentDL, ref CurTotalDL);
				Exception DLError = null;
				// The error is kept so it can be rethrown after the polling loop.
				client.DownloadFileCompleted += (s, e) => { DLError = e.Error; webClient_DownloadFileCompleted(s, e, ref DLComplete); };
				client.Headers.Add("user-agent", "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/61.0.3163.100 YaBrowser/17.10.1.1202 (beta) Yowser/2.5 Safari/537.36");
				client.DownloadFileAsync(Source, Dest);

				// Every 300 ms the loop copies the latest progress into the ref outputs and pumps
				// window messages. It ends when the completion handler sets DLComplete.
				while(!DLComplete)
				{
					WFS = CurTotalDL;
					CurDL = CurrentDL;
					Log = TempLog + HTTPLog;
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(300);
                }
				IsComplete = DLComplete;
				client.Dispose();
				// A download that ended in an error fails in the catch below.
				if (DLError != null) throw DLError;
			}
			else
			{
				Log = TempLog + "Загрузка не требуется.";
				IsComplete = true;
                return true;

            };

			// The final check compares the file on disk with the total from the last progress
			// event, not the earlier HEAD size. A mismatch deletes the file and fails.
			WFS = CurTotalDL;
			CurDL = CurrentDL;
			fs = NSClassFile.File.GetFileSize(Dest);

            if (fs != WFS)
            {
                    FileInfo DestFile = new FileInfo(Dest);
					Log = TempLog + "Загрузка " + Dest + " не удалась. Размер загруженного файла " + fs.ToString() + " байт вместо " + WFS.ToString() +" байт.";
					NSClassFile.Log.SaveLog("E", Log, "NSClassNet");
					DestFile.Delete();
					IsComplete = true;
					return false;
			};
			// With a TTH given, the downloaded file must hash to it or it is deleted. With no TTH,
			// a size match alone counts as success.
			if (TTH != "")
			{
					if (File.Exists(Dest))
					{
						if (NSClassFile.TTH.GetTTH(Dest) == TTH)
						{
							Log = TempLog + "Файл скачан успешно";
							IsComplete = true;
							return true;
						}
						else
						{
							Log = TempLog + "TTH отличается от необходимого!";
							NSClassFile.Log.SaveLog("E", Log, "NSClassNet");
							File.Delete(Dest);
							IsComplete = true;
							return false;
						};

					};
			};
			}
			catch(Exception ex)
			{
				// Any failure, including a rethrown download error, disposes the client and
				// removes a partial file. A failed delete is ignored.
				FileInfo DestFile = new FileInfo(Dest);
				Log = TempLog + "Загрузка не удалась: " + ex.Message;
				NSClassFile.Log.SaveLog("E", Log, "NSClassNet");
				client.Dispose();
				if (DestFile.Exists)
				{
					try{DestFile.Delete();}catch{};
				}
				IsComplete = true;
				return false;
			}
			IsComplete = true;
            return true;
		}

        /// <summary>
        /// Keeps ASCII letters and digits, turns a space into '+', and writes every other char as
        /// '%' plus its code in lowercase hex, so "a b/" becomes "a+b%2f". The code is the UTF-16
        /// unit, so a char above 0xFF gives more than two digits; for example, U+044F becomes %44f.
        /// </summary>
        public static string UrlEncode(string instring)
        {
            StringReader strRdr = new StringReader(instring);
            StringWriter strWtr = new StringWriter();
            int charValue = strRdr.Read();
            while (charValue != -1)
            {
                if (((charValue >= 48) && (charValue <= 57)) || ((charValue >= 65) && (charValue <= 90)) || ((charValue >= 97) && (charValue <= 122)))
                {
                    strWtr.Write((char)charValue);
                }
                else if (charValue == 32)
                {
                    strWtr.Write("+");
                }
                else
                {
                    strWtr.Write("%{0:x2}", charValue);
                }
                charValue = strRdr.Read();
            }
            return strWtr.ToString();
        }

        private static void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            GlobLog.Text = String.Format("Загружено: {0} Кбайт / {1} Кбайт", e.BytesReceived / 1024, e.TotalBytesToReceive / 1024);
            // The percentage is clamped to the bar's Maximum, since setting Value above Maximum
            // throws.
            GlobProgress.Value = Math.Min(e.ProgressPercentage, GlobProgress.Maximum);
        }
        /// <summary>
        /// Sets the Status label to "2" on failure or "0" on success, which releases the waiting
        /// loop in the static HTTPDownLoadFile. The bar is reset first in either case.
        /// </summary>
        private static void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            GlobProgress.Value = 0;
            FileInfo DestFile = new FileInfo(GlobDestination);
            if (DestFile.Exists)
            {
                // Completion repeats the HEAD request. An error, or a size mismatch where the
                // server reports a size (not -1), sets Status "2" and deletes the file.
                long SourceSize = NSClassNet.HTTP.GetFileSize(GlobSource);
                if (e.Error != null || (SourceSize != -1 && NSClassFile.File.GetFileSize(GlobDestination) != SourceSize))
                {
                    GlobLog.Text = "Загрузка не удалась.";
                    GlobStatus.Text = "2";
                    try { DestFile.Delete(); }
                    catch { };
                }
                else
                {
                    GlobStatus.Text = "0";
                    GlobLog.Text = "ОК!";
                }
            }
            else
            {
                GlobLog.Text = "Загрузка не удалась.";
                GlobStatus.Text = "2";
            }
        }

        /// <summary>
        /// Sends a HEAD request with a 5-second timeout and returns Content-Length, which is -1
        /// when the server sends none. Any exception, such as a timeout or an error status, gives
        /// 0, so 0 covers both an empty file and an unreachable one.
        /// </summary>
        public static long GetFileSize(Uri uri)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)";
                request.Method = "HEAD";
                request.Timeout = 5000;

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                long contentLength = response.ContentLength;
                response.Close();
                return contentLength;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Download a file
        /// </summary>
        /// <param name="Source">File HTTP</param>
        /// <param name="Dest">Full path to save file.</param>
        public static bool HTTPDownLoadFile(Uri Source, String Dest, ref ProgressBar Progress, ref Label Log, ref Label Status)
        {
            // The static handlers have no other way to reach the controls and paths, so these are
            // stored before the download starts.
            GlobProgress = Progress;
            GlobLog = Log;
            GlobStatus = Status;
            GlobDestination = Dest;
            GlobSource = Source;
            
            WebClient client = new WebClient();
            long fs = 0;
            long srcfs = 0;
  
            fs = NSClassFile.File.GetFileSize(Dest);
            // Unlike the instance overload, a server size of 0 stops here without trying. A size
            // the server does not report (-1) is downloaded.
            srcfs = NSClassNet.HTTP.GetFileSize(Source);

            if (srcfs == 0)
            {
                Log.Text = "Нет файла для обновления или файл на сервере пустой или сервер недоступен.";
                Status.Text = "2";
                return false;
            }

            try 
              {
              // Status codes used here: "1" when the sizes already match, "2" on failure, and "0"
              // from the completion handler on success.
              if (((srcfs > 0) || (srcfs == -1)) & (fs != srcfs))
                {
                    client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
                    client.DownloadFileAsync(Source, Dest);
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);
                    // The wait below ends when the completion handler writes Status. The caller
                    // must therefore pass a Status label with empty text; any earlier text ends
                    // the wait at once.
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler(webClient_DownloadFileCompleted);

                    while (Status.Text == "") System.Windows.Forms.Application.DoEvents();
                    client.Dispose();
                }
                else
                {
                Log.Text = "Загрузка не требуется.";
                Status.Text = "1";
                return true;

            };
            }
            catch
            {
                // Failure is reported here only when a file exists. Otherwise the call falls
                // through to the Status check below.
                FileInfo DestFile = new FileInfo(Dest);
                if (DestFile.Exists)
				{
					Log.Text = "Загрузка не удалась.";
					Status.Text = "2";
					client.Dispose();
					DestFile.Delete();
					return false;
				}

			}
            // Status "0" is set only by a download that completed with the right size.
            return Status.Text == "0";
        }
	}
}
