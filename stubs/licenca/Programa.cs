// Stand-in for the licence server that Acesso.Validar asks (linkautenticacao.asp?empresa=KEY), which is not
// reachable here: it answers every request with a refusal that carries no ip nor porta.
// Start: mono licenca.exe PORTA; runs reach it with http_proxy=http://127.0.0.1:PORTA.
using System;
using System.Net;
using System.Text;

namespace Licenca
{
    static class Programa
    {
        static void Main(string[] args)
        {
            HttpListener servidor = new HttpListener();
            servidor.Prefixes.Add("http://*:" + args[0] + "/");
            servidor.Start();
            Console.WriteLine("licenca: recusando na porta " + args[0]);
            byte[] recusa = Encoding.UTF8.GetBytes("{\"msg\":\"Licença expirada\",\"status\":\"0\"}");
            while (true)
            {
                HttpListenerResponse resposta = servidor.GetContext().Response;
                resposta.ContentType = "application/json; charset=utf-8";
                resposta.OutputStream.Write(recusa, 0, recusa.Length);
                resposta.Close();
            }
        }
    }
}
