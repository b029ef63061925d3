/*
 * Exposes a set of string-returning calls to native callers and forwards each one to a fresh
 * EvviNor.Acesso or EvviNor.Relatorio object. Acesso keeps one private static configuration record
 * that all instances share, so values stored by one call are seen by later calls even though every
 * wrapper creates a new object. Validar must run first: it fetches the server ip and port that
 * Login then posts to. A successful Login stores the authentication token and menu list, which
 * GetAutenticacao, GetConnection and GetMenus read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Net;
using System.Runtime.InteropServices;

namespace ixdevan
{
    /// <summary>
    /// Static facade whose arguments and return values are marshaled as LPWStr (null-terminated
    /// UTF-16) strings, so native code can call it with wide strings.
    /// </summary>
    public static class acesso
    {
        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string Validar ([MarshalAs(UnmanagedType.LPWStr)] string key)
        {
            EvviNor.Acesso r = new EvviNor.Acesso();
            return r.Validar(key);
        }

        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string Login([MarshalAs(UnmanagedType.LPWStr)] string usuario, [MarshalAs(UnmanagedType.LPWStr)] string senha)
        {
            EvviNor.Acesso r = new EvviNor.Acesso();
            return r.Login(usuario, senha);
        }

        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string ProducaoLista([MarshalAs(UnmanagedType.LPWStr)] string dataFinal, [MarshalAs(UnmanagedType.LPWStr)] string controle)
        {
            // The report wrappers pass null for the final parameter of each Relatorio method and
            // return its string unchanged.
            EvviNor.Relatorio r = new EvviNor.Relatorio();
            return r.ProducaoLista(
                dataFinal,
                controle,
                null
                );
        }

        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string RelatorioLista([MarshalAs(UnmanagedType.LPWStr)] string dataInicial, [MarshalAs(UnmanagedType.LPWStr)] string dataFinal, [MarshalAs(UnmanagedType.LPWStr)] string idprocesso)
        {
            EvviNor.Relatorio r = new EvviNor.Relatorio();
            return r.RelatorioLista(
                dataInicial,
                dataFinal,
                idprocesso,
                null
                );
        }

        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string RelatorioGerencialReport([MarshalAs(UnmanagedType.LPWStr)] string data, [MarshalAs(UnmanagedType.LPWStr)] string idreport)
        {
            EvviNor.Relatorio r = new EvviNor.Relatorio();
            return r.RelatorioGerencialReport(
                data,
                idreport,
                null
                );
        }

        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string RelatorioGerencialRegistro([MarshalAs(UnmanagedType.LPWStr)] string data, [MarshalAs(UnmanagedType.LPWStr)] string registro)
        {
            EvviNor.Relatorio r = new EvviNor.Relatorio();
            return r.RelatorioGerencialRegistro(
                data,
                registro,
                null
                );
        }
        

        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string RelatorioBoletim(
            [MarshalAs(UnmanagedType.LPWStr)] string dataInicial,
            [MarshalAs(UnmanagedType.LPWStr)] string dataFinal,
            [MarshalAs(UnmanagedType.LPWStr)] string idreport
            )
        {
            EvviNor.Relatorio r = new EvviNor.Relatorio();
            return r.RelatorioBoletim(
                dataInicial,
                dataFinal,
                idreport,
                null
                );
        }
        
        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string RelatorioOv(
            [MarshalAs(UnmanagedType.LPWStr)] string data,
            [MarshalAs(UnmanagedType.LPWStr)] string idprocessogrupo
            )
        {
            EvviNor.Relatorio r = new EvviNor.Relatorio();
            return r.RelatorioOv(
                data,
                idprocessogrupo,
                null
                );
        }
        
        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string RelatorioInterrupcoes(
            [MarshalAs(UnmanagedType.LPWStr)] string data,
            [MarshalAs(UnmanagedType.LPWStr)] string idprocesso
            )
        {
            EvviNor.Relatorio r = new EvviNor.Relatorio();
            return r.RelatorioInterrupcoes(
                data,
                idprocesso,
                null
                );
        }

       
    }
}

namespace EvviNor
{
    public class Acesso
    {
        /// <summary>
        /// Cutoff date used by Post; Get does not check it.
        /// </summary>
        static DateTime datavencimento = new DateTime(2022, 6, 1);
        [ComVisible(false)]
        public static string GetEndereco()
        {
            return configuracao.ip + ":" + configuracao.porta;
        }
        /// <summary>
        /// Uses the stored ip with a fixed port 8000 rather than the configured port.
        /// </summary>
        public static string GetEnderecoHelper()
        {
            return configuracao.ip + ":8000";
        }
        [ComVisible(false)]
        public static string GetAutenticacao()
        {
            return configuracao.autenticacao;
        }
        /// <summary>
        /// Matches the key against each comma-separated entry exactly, with no trimming or case
        /// folding. With menus "a,b,c", key "b" gives true, but " b" gives false.
        /// </summary>
        [ComVisible(false)]
        public static bool GetMenus(string key)
        {
            List<string> menus = configuracao.menus.Split(',').Where(x => x == key).ToList();
            if (menus.Count() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// DateTime.Today is converted with the current culture's format, so the query text varies
        /// by machine locale.
        /// </summary>
        [ComVisible(false)]
        public static string GetConnection()
        {
            return "?autenticacao=" + configuracao.autenticacao + "&numencypt=" + DateTime.Today;

        }
        /// <summary>
        /// Reads the whole response body as one string. KeepAlive is off, so each call opens a new
        /// connection.
        /// </summary>
        [ComVisible(false)]
        public static string Get(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = false;
            request.Method = "GET";

            using (WebResponse response = request.GetResponse())
            {
                Stream s = response.GetResponseStream();
                StreamReader r = new StreamReader(s);
                var b = r.ReadToEnd();
                s.Close();
                r.Close();
                response.Close();
                return b;
            }
        }
        /// <summary>
        /// Once the current date passes the cutoff, this returns the expired-license JSON without
        /// touching the network, and callers parse it like a server reply.
        /// </summary>
        [ComVisible(false)]
        public static string Post(string url, string data)
        {
            if (DateTime.Now.Date > datavencimento)
            {
                return "{\"msg\":\"Licença expirada\",\"status\":\"0\"}";
            }

            // ContentLength must equal the UTF-8 byte count, not the character count, because the
            // request stream expects exactly that many bytes.
            var dados = Encoding.UTF8.GetBytes(data);
            var request = WebRequest.CreateHttp(url);
            request.Method = "POST";
            request.ContentLength = dados.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(dados, 0, dados.Length);
                stream.Close();
            }

            using (WebResponse response = request.GetResponse())
            {
                Stream s = response.GetResponseStream();
                StreamReader r = new StreamReader(s);
                var b = r.ReadToEnd();
                s.Close();
                r.Close();
                response.Close();
                return b;
            }

            
        }

        /// <summary>
        /// The Get call sits outside the try, so a network failure raises an exception to the
        /// caller instead of returning a status JSON.
        /// </summary>
        [ComVisible(true)]
        public string Validar(string key)
        {
            // Double quotes in the reply are replaced by single quotes before the text is parsed.
            var string_autenticacao = Get("http://valdatro.example/linkautenticacao.asp?empresa=" + key).Replace("\"", "'");
            // An empty reply means "Validação incorreta". A reply that fails to parse, or lacks
            // the porta or ip keys, falls into the catch and reports an expired license.
            if (string_autenticacao.Length > 0)
            {
                try
                {
                    dynamic item = new JavaScriptSerializer().DeserializeObject(string_autenticacao);
                    // Stores the address shared by every Acesso instance. GetEndereco depends on
                    // these values, so Login needs them set first.
                    configuracao.porta = item["porta"];
                    configuracao.ip = item["ip"];
                    return "{\"msg\":\"Validação concluída\",\"status\":\"1\"}";
                }
                catch
                {
                    return "{\"msg\":\"Licença expirada\",\"status\":\"0\"}";
                }
            }
            else
            {
                return "{\"msg\":\"Validação incorreta\",\"status\":\"0\"}";
            }
        }

        /// <summary>
        /// Returns a JSON status message on a normal run. When anything in the try throws, it
        /// returns the exception text instead, which is not JSON.
        /// </summary>
        [ComVisible(true)]
        public string Login(string usuario, string senha)
        {

            try
            {

                // The root element is opened here and closed at the end of the next format string,
                // so the two strings together form one XML document.
                var datahora = String.Format(@"<root><data>{0}</data>", DateTime.Today);
                // SecurityElement.Escape turns XML special characters such as < and & into
                // entities, so user and password values cannot break the element structure.
                var strRequest = String.Format(@"{0}<user>{1}</user><password>{2}</password><app>valdatroDesktop</app></root>", datahora, System.Security.SecurityElement.Escape(usuario), System.Security.SecurityElement.Escape(senha));
                // The XML is hex-encoded by Funcoes.ToHex before it is posted as the request body.
                strRequest = Funcoes.ToHex(strRequest);

                var urlServico = "http://" + GetEndereco() + @"/login.asp?";
                var retornoResult = Post(urlServico, strRequest);
                var returnString = "";

                dynamic retorno = new JavaScriptSerializer().DeserializeObject(retornoResult);
                // Only a status of exactly "1" counts as success. Any other value gives the error
                // message, and a missing key throws into the catch.
                if (retorno["status"] == "1")
                {
                    returnString = "{\"msg\":\"Conectado com sucesso\",\"status\":\"1\"}";
                    // The token and menu string persist in the static configuration for later
                    // GetAutenticacao, GetConnection and GetMenus calls.
                    configuracao.autenticacao = retorno["autenticacao"].ToString();
                    configuracao.menus = retorno["menu"].ToString();
                }
                else
                {
                    returnString = "{\"msg\":\"Erro ao conectar\",\"status\":\"0\"}";
                }

                return returnString;
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        /// <summary>
        /// Holds plain string fields, which are null until Validar or Login assigns them.
        /// </summary>
        struct Configuracao
        {
            public string ip;
            public string porta;
            public string autenticacao;
            public string menus;
        }
        /// <summary>
        /// A single static copy, so its state outlives the short-lived Acesso objects that the
        /// facade creates.
        /// </summary>
        private static Configuracao configuracao;
    }


}
