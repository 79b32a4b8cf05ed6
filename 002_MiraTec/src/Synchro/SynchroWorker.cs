using System;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using System.Threading;
using System.Diagnostics;

namespace MiraTec.Synchro
{
    /// <summary>
    /// Méthodes génériques (pour tous les ouvrages) d'une tâche de synchronisation
    /// avec le serveur de PubDistrib
    /// </summary>
    abstract class SynchroWorker
    {
        // Nom de l'utilisateur
        protected string username;

        // Identifiant de l'ouvrage
        protected string bookId;

        // Instance du gestionnaire de la base de données
        protected DatabaseHelper databaseHelper;

        // true si l'utilisateur a demandé l'arrêt du worker, false sinon
        protected bool cancelled;

        // La requête HTTP actuelle
        private HttpWebRequest request;

        // Delegate appelée lors du retour de la requête HTTP actuelle
        private HttpRequestDelegate httpRequestDelegate;

        // true si le delegate a déjà été appelé, false sinon
        private bool HttpRequestProcessedCalled;

        // Verrou protégeant le test et la mise à jour de HttpRequestProcessedCalled
        private readonly object httpRequestProcessedLock = new object();

        // Le contenu de la réponse à la requête
        protected string responseContent;

        // Délai d'attente des requêtes HTTP
        private const int SYNCHRO_TIMEOUT = 20000;

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="id">Identifiant de l'ouvrage</param>
        /// <param name="dbHelper">Instance du gestionnaire de la base de données</param>
        public SynchroWorker(string id, DatabaseHelper dbHelper)
        {
            // The user name is read once here, so a later change of the current user does not
            // affect this worker.
            this.username = dbHelper.currentUser.username;
            this.bookId = id;
            this.databaseHelper = dbHelper;
        }

        /// <summary>
        /// Annule la synchronisation de l'ouvrage
        /// </summary>
        public void Cancel()
        {
            // Only sets the flag; a request already sent still runs to its end and still calls its
            // delegate.
            this.cancelled = true;
        }

        /// <summary>
        /// Method encapsulant les requêtes http effectuées par les Synchro Workers
        /// </summary>
        /// <param name="urlLeaf">Url après le domaine et l'version de l'API</param>
        /// <param name="method">Méthode http : POST ou GET</param>
        /// <param name="data">les données à envoyer au serveur, type GARDEVELSynchro</param>
        /// <param name="serializeData">
        /// Specifie si les données doivent être sérialisées ce qui les convertiers en json.
        /// Si ce paramètre est à false les données doivent être un tableau de bytes
        /// </param>
        /// <param name="requestDelegate">fonction appelée dès que la requête est retournée</param>
        protected void ProcessHttpRequest(string urlLeaf, string method, object data, bool serializeData, HttpRequestDelegate requestDelegate)
        {
            ProcessHttpRequestContentType(urlLeaf, method, "application/json", data, serializeData, requestDelegate);
        }

        /// <summary>
        /// Method encapsulant les requêtes http effectuées par les Synchro Workers
        /// </summary>
        /// <param name="urlLeaf">Url après le domaine et l'version de l'API</param>
        /// <param name="method">Méthode http : POST ou GET</param>
        /// <param name="contentType">Type de données décrites dans le header http</param>
        /// <param name="data">les données à envoyer au serveur, type GARDEVELSynchro</param>
        /// <param name="serializeData">
        /// Specifie si les données doivent être sérialisées ce qui les convertiers en json.
        /// Si ce paramètre est à false les données doivent être un tableau de bytes
        /// </param>
        /// <param name="requestDelegate">fonction appelée dès que la requête est retournée</param>
        protected void ProcessHttpRequestContentType(string urlLeaf, string method, string contentType, object data, bool serializeData, HttpRequestDelegate requestDelegate)
        {
            httpRequestDelegate = requestDelegate;
            // In demo, USB or standalone mode no request is made and the delegate gets false at
            // once, before the once-only flag is reset.
            if (MiraTec.Properties.Settings.Default.ModeDemo
                || MiraTec.Properties.Settings.Default.ModeUSB
                || MiraTec.Properties.Settings.Default.ModeStandalone)
            {
                httpRequestDelegate(false);
                return;
            }
            // Reset per request so that the first of the response or the timeout reaches the
            // delegate, and not both.
            this.HttpRequestProcessedCalled = false;
            RequestState state = new RequestState();
            // The API version is fixed in the path, so every call goes to /api/1.7/ whatever the
            // leaf.
            this.request = (HttpWebRequest)WebRequest.Create(Config.PubDistribURL + "/api/1.7/" + urlLeaf);
            state.Request = this.request;
            this.request.Method = method;
            this.request.Accept = "application/json";
            this.request.ContentType = contentType;
            this.request.KeepAlive = true;
            this.request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            this.request.Headers.Add("Authorization", this.databaseHelper.currentUserAuthorizationHeader);
            if (data != null)
            {
                byte[] requestDataBytes;
                if (serializeData)
                {
                    // Encodage des données en UTF-8
                    string requestDataString = JsonConvert.SerializeObject(data);
                    requestDataBytes = Encoding.UTF8.GetBytes(requestDataString);
                }
                else
                {
                    // With serializeData false, data that is not a byte array becomes null here
                    // and the next line throws.
                    requestDataBytes = data as byte[];
                }

                // The length must match the bytes written exactly, or the request stream refuses
                // the write or the close.
                this.request.ContentLength = requestDataBytes.Length;
                try
                {
                    using (System.IO.Stream requestStream = this.request.GetRequestStream())
                    {
                        requestStream.Write(requestDataBytes, 0, requestDataBytes.Length);
                    }
                }
                catch (Exception e)
                {
                    if (!(e is WebException) && !(e is System.IO.IOException))
                    {
                        throw;
                    }
                    Trace.WriteLine("Synchro worker - Exception raised while sending : " + e.Message);
                    this.CallHttpRequestProcessed(false);
                    return;
                }
            }
            Trace.WriteLine("Synchro worker : " + request.Method + " -- " + request.RequestUri);
            // The wait runs once with a 20000 ms limit; on expiry the request is aborted and the
            // delegate gets false.
            ThreadPool.RegisterWaitForSingleObject(this.request.BeginGetResponse(HttpRequestCallBack, null).AsyncWaitHandle, RequestTimeoutCallback, state, SYNCHRO_TIMEOUT, true);
        }

        /// <summary>
        /// Method encapsulant les requêtes http effectuées par les Synchro Workers
        /// </summary>
        /// <param name="urlLeaf">Url après le domaine et l'version de l'API</param>
        /// <param name="method">Méthode http : POST ou GET</param>
        /// <param name="part1">Premier data of request (specifically : note informations in audio notes)</param>
        /// <param name="part2">les données à envoyer au serveur (if audio notes : audio data)</param>
        /// <param name="requestDelegate">fonction appelée dès que la requête est retournée </param>
        protected void ProcessHttpRequestMultiPart(string urlLeaf, string method, object part1, byte[] part2, HttpRequestDelegate requestDelegate)
        {
            #region We deal with it as a single part
            httpRequestDelegate = requestDelegate;
            if (MiraTec.Properties.Settings.Default.ModeDemo
                || MiraTec.Properties.Settings.Default.ModeUSB
                || MiraTec.Properties.Settings.Default.ModeStandalone)
            {
                httpRequestDelegate(false);
                return;
            }
            this.HttpRequestProcessedCalled = false;
            RequestState state = new RequestState();
            this.request = (HttpWebRequest)WebRequest.Create(Config.PubDistribURL + "/api/1.7/" + urlLeaf);
            state.Request = this.request;
            this.request.Method = method;
            this.request.Accept = "application/json";
            // The boundary is the prefix plus the milliseconds since 1970, so two requests in the
            // same millisecond share a boundary.
            string boundaryString = "---------------------------" + Math.Floor(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds);
            this.request.ContentType = "multipart/form-data; boundary=" + boundaryString;
            this.request.KeepAlive = true;
            this.request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            this.request.Headers.Add("Authorization", this.databaseHelper.currentUserAuthorizationHeader);
            #endregion

            #region Writing on the request stream our two parts
            #region Strings for multipart - to recognize each part (both Parsers (WS and C#) need to analyze difference in parts
            // The parts are split by bare "\n" rather than "\r\n", so the server parser must
            // accept that.
            string boundary = "--" + boundaryString + "\n"
                + "Content-Disposition: form-data; name=\"annotation\"\n\n";

            string boundaryEnd = "\n--" + boundaryString + "--\n";
            #endregion

            #region Building by hand each of the parts
            // The first block holds the JSON annotation, the closing line of that part, and the
            // header of the audio part, so the audio bytes follow it directly.
            byte[] dataPartOne = Encoding.UTF8.GetBytes(boundary + JsonConvert.SerializeObject(part1)  
                + "\n--" + boundaryString + "\n"
                + "Content-Disposition: form-data; name=\"file\"; filename=\"blob\"\n"
                + "Content-Type: audio/mpeg" + "\n\n");
            byte[] dataPartTwo = part2;

            byte[] dataBounaryEnd = Encoding.UTF8.GetBytes(boundaryEnd);
            #endregion

            // Sum of the three blocks written below; part2 must not be null.
            this.request.ContentLength = dataPartOne.Length + part2.Length + dataBounaryEnd.Length;
            try
            {
                using (System.IO.Stream requestStream = this.request.GetRequestStream())
                {
                    requestStream.Write(dataPartOne, 0, dataPartOne.Length);
                    requestStream.Write(dataPartTwo, 0, dataPartTwo.Length);
                    requestStream.Write(dataBounaryEnd, 0, dataBounaryEnd.Length);
                }
            }
            catch (Exception e)
            {
                if (!(e is WebException) && !(e is System.IO.IOException))
                {
                    throw;
                }
                Trace.WriteLine("Synchro worker - Exception raised while sending : " + e.Message);
                this.CallHttpRequestProcessed(false);
                return;
            }
            #endregion

            #region The request has been deal the normal way
            Trace.WriteLine("Synchro worker : " + request.Method + " -- " + request.RequestUri);
            ThreadPool.RegisterWaitForSingleObject(this.request.BeginGetResponse(HttpRequestCallBack, null).AsyncWaitHandle, RequestTimeoutCallback, state, SYNCHRO_TIMEOUT, true);
            #endregion
        }

        /// <summary>
        /// Callback appelée lors d'un timeout de HttpWebRequest.BeginGetResponse()
        /// </summary>
        /// <param name="state"></param>
        /// <param name="timedout">true si le timeout a eu lieu, false sinon</param>
        private void RequestTimeoutCallback(object state, bool timedout)
        {
            // Runs on a pool thread; when the response came first, timedout is false and nothing
            // is done.
            if (timedout)
            {
                Trace.WriteLine("Synchro worker : Request timeout");
                RequestState rs = (RequestState)state;
                if (rs != null && rs.Request != null)
                {
                    rs.Request.Abort();
                }
                // After Abort the response callback also fires with an error, and the flag drops
                // that second call.
                CallHttpRequestProcessed(false);
            }
        }

        /// <summary>
        /// Appelle la méthode httpRequestDelegate en x'assurant que la méthode n'est appelée qu'une seule fois
        /// Il peut arriver qu'elle se soit appelée suite au timeout de la requête suivi, peu après, de son exécution
        /// </summary>
        /// <param name="value">true si la requête a abouti, false sinon</param>
        private void CallHttpRequestProcessed(bool value)
        {
            // The test and set run under a lock, so only one of two racing callers gets through.
            lock (httpRequestProcessedLock)
            {
                if (HttpRequestProcessedCalled)
                {
                    return;
                }
                HttpRequestProcessedCalled = true;
            }
            httpRequestDelegate(value);
        }

        /// <summary>
        /// Callback appelée lors d'une réponse positive ou négative du serveur de PubDistrib
        /// </summary>
        /// <param name="result"></param>
        private void HttpRequestCallBack(IAsyncResult result)
        {
            HttpWebResponse response = null;
            try
            {
                // This uses the field, so a new request started before this callback runs would be
                // read in its place.
                response = request.EndGetResponse(result) as HttpWebResponse;

                using (System.IO.Stream responseStream = response.GetResponseStream())
                {
                    System.IO.StreamReader reader = new System.IO.StreamReader(responseStream);
                    responseContent = reader.ReadToEnd();
                    // responseContent is set before the delegate runs, so the delegate can read
                    // it.
                    this.CallHttpRequestProcessed(true);
                }
                return;
            }
            catch (WebException e)
            {
                Trace.WriteLine("Synchro worker : WebException raised : " + e.Message);
                Trace.WriteLine(request.RequestUri);
                Trace.WriteLine(request.Method);

                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    // A protocol error still carries the server response; it is kept so the
                    // finally block closes it.
                    response = (HttpWebResponse)e.Response;
                    Trace.WriteLine("Errorcode: " + (int)response.StatusCode);
                }
                else
                {
                    Trace.WriteLine("Error: " + e.Status);
                }
                this.CallHttpRequestProcessed(false);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Synchro worker - Exception raised : " + e.Message);
                Trace.WriteLine(request.RequestUri);
                Trace.WriteLine(request.Method);

                this.CallHttpRequestProcessed(false);
            }
            finally
            {
                // Closes the error response as well as the normal one.
                if (response != null) response.Close();
            }
        }

    }
}
