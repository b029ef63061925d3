/*
 * Exposes report requests to COM callers such as Excel macros. Each report method first requires a
 * non-empty authentication value from Acesso and a specific menu permission. It then builds a
 * small JSON object from escaped values, hex-encodes it through ToHex and posts it to a report
 * path on the address Acesso supplies. The server's text reply is returned unchanged and, when a
 * worksheet is passed, also written into it by preencherWorksheet, one line per row and one
 * semicolon-separated field per column. Access denial returns "sem acesso" and any exception
 * returns its text, so callers always get a string back.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Text;

namespace EvviNor 
{
    public class Relatorio
        {
            /// <summary>
            /// Writes the number 10 into cell A1 (row 1, column 1, since Excel cell indexes start
            /// at 1) of the given sheet and does nothing else.
            /// </summary>
            [System.Runtime.InteropServices.ComVisible(true)]
            public void Teste(Worksheet plan)
            {

            plan.Cells[1, 1] = 10;

            }

        private static string JsonTexto(string valor)
        {
            if (valor == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            foreach (char c in valor)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    default:
                        if (c < ' ') sb.AppendFormat("\\u{0:X4}", (int)c);
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }



        
        [System.Runtime.InteropServices.ComVisible(true)]
        public string RelatorioLista(string dataInicial, string dataFinal, string idprocesso, Worksheet plan = null) 
        {
            // The authentication check runs before the menu check, and both failures return the
            // same "sem acesso" text, so the caller cannot tell them apart.
            if (String.IsNullOrEmpty(Acesso.GetAutenticacao()))
            {
                return "sem acesso";
            }

            if (!Acesso.GetMenus("d1"))
            {
                return "sem acesso";
            }
            try
            {
                // Every caller-supplied value passes through JsonTexto, so a quote inside a date
                // or id cannot end the JSON string early. The reportselect value matches the path
                // segment used in the request below.
                string json = @"{""reportselect"":""relatoriolistas"",""datainicial"":""" + JsonTexto(dataInicial) + @"""" +
                                          @",""datafinal"":""" + JsonTexto(dataFinal) + @"""" +
                                          @",""idprocesso"":""" + JsonTexto(idprocesso) + @"""" +
                                          "}";

                
                // The body is sent as hexadecimal text rather than raw JSON, and the result of
                // GetConnection is appended straight after the path with no separator added here.
                string result = Acesso.Post("http://" + Acesso.GetEndereco() + "/reports/relatoriolistas" + Acesso.GetConnection(), json.ToHex());
                if (plan != null)
                {
                    // The sheet is filled from whatever text came back, without inspecting it
                    // first.
                    Funcoes.preencherWorksheet(plan, result);
                }
                return result;
            }
            catch (Exception msg)
            {
                // Any failure, whether in the request or while writing cells, becomes the
                // exception's full text and is returned like a normal result. In that case the
                // sheet may already be partly filled.
                return msg.ToString();
            }

        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public string RelatorioGerencialRegistro(string data, string registro, Worksheet plan = null) 
        {
            if (String.IsNullOrEmpty(Acesso.GetAutenticacao()))
            {
                return "sem acesso";
            }

            if (!Acesso.GetMenus("d3"))
            {
                return "sem acesso";
            }
            try
            {
                string json = @"{""data"":""" + JsonTexto(data) + @""",""registro"":""" + JsonTexto(registro) + @"""}";
                // Unlike the other reports, this one builds its query string itself, passing the
                // authentication value and a literal numencypt parameter instead of using
                // GetConnection.
                string result = Acesso.Post("http://" + Acesso.GetEndereco() + "/reports/relatoriogerencial?autenticacao=" + Acesso.GetAutenticacao() + "&numencypt=[numencypt]", json.ToHex());
                if (plan != null)
                {
                    Funcoes.preencherWorksheet(plan, result);
                }
                return result;
            }
            catch (Exception msg)
            {
                return msg.ToString();
            }

        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public string RelatorioGerencialReport(string data, string idreport, Worksheet plan = null) 
        {
            if (String.IsNullOrEmpty(Acesso.GetAutenticacao()))
            {
                return "sem acesso";
            }

            if (!Acesso.GetMenus("d3"))
            {
                return "sem acesso";
            }
            try
            {
                // Shares the d3 permission and the relatoriogerencial path with
                // RelatorioGerencialRegistro but sends idreport instead of registro.
                string json = @"{""data"":""" + JsonTexto(data) + @""",""idreport"":""" + JsonTexto(idreport) + @"""}";
                string result = Acesso.Post("http://" + Acesso.GetEndereco() + "/reports/relatoriogerencial" + Acesso.GetConnection(), json.ToHex());
                if (plan != null)
                {
                    Funcoes.preencherWorksheet(plan, result);
                }
                return result;
            }
            catch (Exception msg)
            {
                return msg.ToString();
            }

        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public string RelatorioBoletim(string dataInicial, string dataFinal, string idreport, Worksheet plan = null) 
        {
            if (String.IsNullOrEmpty(Acesso.GetAutenticacao()))
            {
                return "sem acesso";
            }

            if (!Acesso.GetMenus("d1"))
            {
                return "sem acesso";
            }
            try
            {
                // Same shape as RelatorioLista, with idreport in place of idprocesso and
                // relatorioboletim as both the selector value and the path.
                string json = @"{""reportselect"":""relatorioboletim"",""datainicial"":""" + JsonTexto(dataInicial) + @"""" +
                                          @",""datafinal"":""" + JsonTexto(dataFinal) + @"""" +
                                          @",""idreport"":""" + JsonTexto(idreport) + @"""}";
                string result = Acesso.Post("http://" + Acesso.GetEndereco() + "/reports/relatorioboletim" + Acesso.GetConnection(), json.ToHex());
                if (plan != null)
                {
                    Funcoes.preencherWorksheet(plan, result);
                }
                return result;
            }
            catch (Exception msg)
            {
                return msg.ToString();
            }

        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public string ProducaoLista(string dataFinal, string controle, Worksheet plan = null) 
        {
            if (String.IsNullOrEmpty(Acesso.GetAutenticacao()))
            {
                return "sem acesso";
            }

            if (!Acesso.GetMenus("pro09"))
            {
                return "sem acesso";
            }
            try
            {
                // The dataFinal parameter is sent under the key data, and the request goes to the
                // producaolistas path.
                string json = @"{""data"":""" + JsonTexto(dataFinal) + @""",""controle"":""" + JsonTexto(controle) + @"""}";
                string result = Acesso.Post("http://" + Acesso.GetEndereco() + "/reports/producaolistas" + Acesso.GetConnection(), json.ToHex());
                if (plan != null)
                {
                    Funcoes.preencherWorksheet(plan, result);
                }
                return result;
            }
            catch (Exception msg)
            {
                return msg.ToString();
            }

        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public string RelatorioOv(string data, string idprocessogrupo, Worksheet plan = null) 
        {
            if (String.IsNullOrEmpty(Acesso.GetAutenticacao()))
            {
                // Only this method also logs the reason for denial to the console before
                // returning.
                Console.WriteLine("Sem autenticacao");
                return "sem acesso";
            }

            if (!Acesso.GetMenus("pro4"))
            {
                Console.WriteLine("Sem acesso ao menu");
                return "sem acesso";
            }

            try
            {
                string json = @"{""data"":""" + JsonTexto(data) + @""",""idprocessogrupo"":""" + JsonTexto(idprocessogrupo) + @"""}";
                
                string result = Acesso.Post("http://" + Acesso.GetEndereco() + "/reports/ov" + Acesso.GetConnection(), json.ToHex());
                if (plan != null)
                {
                    Funcoes.preencherWorksheet(plan, result);
                }
                return result;
            }
            catch (Exception msg)
            {
                return msg.ToString();
            }

        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public string RelatorioInterrupcoes(string data, string idprocesso, Worksheet plan = null) 
        {
            if (String.IsNullOrEmpty(Acesso.GetAutenticacao()))
            {
                return "sem acesso";
            }

            if (!Acesso.GetMenus("pro2"))
            {
                return "sem acesso";
            }
            try
            {
                string json = @"{""data"":""" + JsonTexto(data) + @""",""idprocesso"":""" + JsonTexto(idprocesso) + @"""}";
                string result = Acesso.Post("http://" + Acesso.GetEndereco() + "/reports/interrupcoes" + Acesso.GetConnection(), json.ToHex());
                if (plan != null)
                {
                    Funcoes.preencherWorksheet(plan, result);
                }
                return result;
            }
            catch (Exception msg)
            {
                return msg.ToString();
            }

        }

    }

    public static class Funcoes
    {
        /// <summary>
        /// Encodes the text as Windows-1252 bytes and writes each byte as two uppercase hex digits,
        /// so "{}" becomes "7B7D" and "é" becomes the single byte "E9". The output is therefore
        /// always twice as long as the byte count.
        /// </summary>
        internal static string ToHex(this string input)
        {
            StringBuilder sb = new StringBuilder();

            foreach (byte b in Encoding.GetEncoding(1252).GetBytes(input))
            {
                sb.AppendFormat("{0:X2}", b);
            }

            return sb.ToString().Trim();
        }

        



        /// <summary>
        /// Writes the reply into the sheet starting at A1, putting line i in row i+1 and field d in
        /// column d+1. In every field all dots are removed and commas become dots, turning
        /// "1.234,56" into "1234.56". This applies to text fields too, so "a.b" becomes "ab". A
        /// trailing newline yields one extra row whose first cell receives an empty string.
        /// </summary>
        internal static void preencherWorksheet(Worksheet plan, string result)
        {
            string[] linhas = result.Split('\n');
            for (int i = 0; i < linhas.Length; i++)
            {
                string[] colunas = linhas[i].Split(';');
                for (int d = 0; d < colunas.Length; d++)
                {
                    plan.Cells[i + 1, d + 1] = colunas[d].Replace(".", "").Replace(",", ".");
                }
            }
        }



    }
}
