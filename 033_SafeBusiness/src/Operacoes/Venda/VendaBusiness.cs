/*
 * Joins a sale's date with its hours:minutes time text into one DateTime labelled UTC, returning
 * DateTime.MinValue when the sale is null or the time can't be read.
 */
namespace Safe.Business.Operacoes.Venda
{
    using Safe.Domain.Entities.Operacao.Venda;
    using System;

    public static class VendaBusiness
    {
        public static DateTime GetDataHora(this VendaVO venda)
        {
            if (venda == null)
                return DateTime.MinValue;

            try
            {
                var hora = venda.Hora.Split(':');
                var data = new DateTime(venda.Data.Year, venda.Data.Month, venda.Data.Day, Convert.ToInt32(hora[0]), Convert.ToInt32(hora[1]), 0, DateTimeKind.Unspecified);

                // SpecifyKind only relabels the kind without converting the clock value, so
                // "14:30" stays 14:30.
                return DateTime.SpecifyKind(data, DateTimeKind.Utc);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
    }
}
