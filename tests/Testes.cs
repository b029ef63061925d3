using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using EvviNor;
using Stubs;
using Xunit;

namespace ixdevan.Testes
{
    public class Testes
    {
        [Fact]
        public void ValidarRecebeARecusaDoServidorDeLicenca()
        {
            // Binding port 0 lets the system pick an unused port, and the listener is stopped
            // again so that licenca.exe can bind that port.
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            ProcessStartInfo inicio = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "licenca.exe") + " " + porta);
            inicio.UseShellExecute = false;
            inicio.RedirectStandardOutput = true;
            using (Process servidor = Process.Start(inicio))
            {
                try
                {
                    servidor.StandardOutput.ReadLine();
                    Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + porta);
                    Assert.Equal("{\"msg\":\"Licença expirada\",\"status\":\"0\"}", acesso.Validar("EMPRESA1"));
                }
                finally
                {
                    servidor.Kill();
                }
            }
        }

        [Fact]
        public void LoginTerminaNaLicencaVencida()
        {
            Assert.Equal("{\"msg\":\"Erro ao conectar\",\"status\":\"0\"}", acesso.Login("maria", "segredo"));
        }

        [Fact]
        public void RelatoriosSemLoginRespondemSemAcesso()
        {
            Assert.Equal("sem acesso", acesso.RelatorioLista("01/11/2026", "30/11/2026", "7"));
            Assert.Equal("sem acesso", acesso.RelatorioGerencialReport("30/11/2026", "3"));
            Assert.Equal("sem acesso", acesso.RelatorioGerencialRegistro("30/11/2026", "12"));
            Assert.Equal("sem acesso", acesso.RelatorioBoletim("01/11/2026", "30/11/2026", "4"));
            Assert.Equal("sem acesso", acesso.ProducaoLista("30/11/2026", "1"));
            Assert.Equal("sem acesso", acesso.RelatorioOv("30/11/2026", "2"));
            Assert.Equal("sem acesso", acesso.RelatorioInterrupcoes("30/11/2026", "7"));
        }

        [Fact]
        public void TesteEscreve10EmA1()
        {
            Planilha plan = new Planilha();
            new Relatorio().Teste(plan);
            Assert.Equal(10, plan.Cells[1, 1]);
        }

        [Fact]
        public void FuncoesCodificamOPedidoEPreenchemAPlanilha()
        {
            Assert.Equal("3C757365723E", Funcoes.ToHex("<user>"));
            Planilha plan = new Planilha();
            // Per the asserts, rows split on newline and fields on ';', filling from row 1, column
            // 1.
            Funcoes.preencherWorksheet(plan, "Data;Total\n01/11/2026;1.234,5");
            Assert.Equal("Data", plan.Cells[1, 1]);
            Assert.Equal("1234.5", plan.Cells[2, 2]);
            Assert.Equal("01/11/2026", plan.Cells[2, 1]);
        }
    }
}
