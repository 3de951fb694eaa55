/*
 * Holds records of a number, due date and amount, plus a list of them with a three-value Add that
 * builds and appends one record.
 */
using System;
using System.Collections.Generic;

namespace Veltatec.NFe.Business.BusinessArgs.InfNFeCobranca
{
    public class InfNFeCobrDuplicata
    {
        public String Numero { get; set; }

        public DateTime Vencimento { get; set; }

        public decimal Valor { get; set; }

        public override string ToString()
        {
            // A null or empty Numero falls back to the full type name.
            return !String.IsNullOrEmpty(this.Numero) ? this.Numero : base.ToString();
        }
    }
    
    public class InfNFeCobrDuplicataCollectionArgs : List<InfNFeCobrDuplicata>
    {
        /// <summary>
        /// Arguments run numero, valor, vencimento.
        /// </summary>
        public void Add(String numero, decimal valor, DateTime vencimento)
        {
            InfNFeCobrDuplicata item = new InfNFeCobrDuplicata()
            {
                Numero = numero,
                Vencimento = vencimento,
                Valor = valor,
            };

            base.Add(item);
        }
    }
}
