// Stand-in for the sheet that an Excel macro hands in: it keeps the value set in each cell, by row and column.
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Stubs
{
    public class Planilha : Worksheet, Range
    {
        public readonly SortedDictionary<Tuple<int, int>, object> Celulas = new SortedDictionary<Tuple<int, int>, object>();

        public Range Cells
        {
            get { return this; }
        }

        public object this[object linha, object coluna]
        {
            get
            {
                object valor;
                Celulas.TryGetValue(Chave(linha, coluna), out valor);
                return valor;
            }
            set
            {
                Celulas[Chave(linha, coluna)] = value;
            }
        }

        private static Tuple<int, int> Chave(object linha, object coluna)
        {
            return Tuple.Create(Convert.ToInt32(linha), Convert.ToInt32(coluna));
        }
    }
}
