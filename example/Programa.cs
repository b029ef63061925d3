// Plays the macro's part, as Excel would: reads calls from standard input, one a line, the function's name
// and then its arguments, separated by ';'. A name of EvviNor.Relatorio is called on a new Relatorio with a
// new stand-in sheet as its last argument; any other on ixdevan.acesso. All lines run in one process.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Exemplo
{
    static class Programa
    {
        static void Main()
        {
            string linha;
            while ((linha = Console.ReadLine()) != null)
            {
                string[] campos = linha.Split(';');
                List<object> argumentos = new List<object>(campos);
                argumentos.RemoveAt(0);
                Stubs.Planilha plan = null;
                object alvo = null;
                MethodInfo metodo = typeof(EvviNor.Relatorio).GetMethod(campos[0]);
                if (metodo != null)
                {
                    plan = new Stubs.Planilha();
                    argumentos.Add(plan);
                    alvo = new EvviNor.Relatorio();
                }
                else
                {
                    metodo = typeof(ixdevan.acesso).GetMethod(campos[0]);
                }
                if (metodo == null)
                {
                    Console.WriteLine("função desconhecida: " + campos[0]);
                    continue;
                }
                try
                {
                    Console.WriteLine(metodo.Invoke(alvo, argumentos.ToArray()));
                }
                catch (Exception e)
                {
                    Console.WriteLine((e.InnerException ?? e).Message);
                }
                if (plan != null)
                {
                    foreach (KeyValuePair<Tuple<int, int>, object> celula in plan.Celulas)
                    {
                        Console.WriteLine("cell " + celula.Key.Item1 + "," + celula.Key.Item2 + " = " + celula.Value);
                    }
                }
            }
        }
    }
}
