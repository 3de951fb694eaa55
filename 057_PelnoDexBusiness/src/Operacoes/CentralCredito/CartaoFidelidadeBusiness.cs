/*
 * Computes a loyalty card's first due date from the card's due day and the company's preference
 * for how many days before the due date the invoice closes. If this month's closing day is still
 * ahead, the due date falls this month. Otherwise it moves to a later month.
 */
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using System;

namespace PelnoDex.Business.Operacoes.CentralCredito
{

    public static class CartaoFidelidadeBusiness
    {
        public static DateTime GetPrimeiroVencimento(EmpresaVO empresa, CartaoFidelidadeVO cartaoFidelidade)
        {
            var diaAntesVencimento = Preferencias.Empresa.Operacoes.CentralCredito.PreferenciaEmpresaCentralCreditoBusiness.GetDiasAntesVencimentoFechamentoFatura(empresa);
            // The preference must be 1 to 10 days, or an exception is raised before any date is
            // built.
            if(diaAntesVencimento < 1 || diaAntesVencimento > 10)
                throw new System.Exception("O dia de fechamento da fatura não foi configurado nas preferências.");
            if (cartaoFidelidade.DiaVencimento < 1 || cartaoFidelidade.DiaVencimento > 31)
                throw new System.Exception("O dia do vencimento do cartão deve estar entre 1 e 31.");

            var today = DateTime.Now.Date;
            var dayVencimentoAssignable = cartaoFidelidade.DiaVencimento;
            // Clamping keeps the constructor valid. For example, a due day of 31 in a 30-day month
            // becomes 30.
            var maxDayCurrentMonth = DateTime.DaysInMonth(today.Year, today.Month);

            if (dayVencimentoAssignable > maxDayCurrentMonth)
                dayVencimentoAssignable = maxDayCurrentMonth;

            var fech = new DateTime(today.Year, today.Month, dayVencimentoAssignable);

            var avencer = new DateTime(today.Year, today.Month, dayVencimentoAssignable)
                .AddDays(-diaAntesVencimento);

            if (avencer <= today)
            {
                // With today at day 16 in the same case, closing moves to day 15 next month, and
                // the code falls through to return day 20 of next month.
                avencer = avencer.AddMonths(1);
            }
            else
            {
                return fech;
            }
                

            // This only happens when closing fell in the previous month. For example, a due day of
            // 3 with 10 days closes late in the previous month, and with today at day 28 even the
            // shifted closing day has passed.
            if (avencer <= today)
            {
                // AddMonths keeps the clamped day unless the target month is shorter. A clamped due
                // day never reaches this path, because its closing day is never this far back.
                return fech.AddMonths(2);
            }


            // The first of next month is built so that adding a month can never land on a bad day.
            // The original due day is clamped again to that month, so a due day of 31 that was cut
            // to 30 this month comes back as 31 if next month has 31 days.
            var proximoMes = new DateTime(today.Year, today.Month, 1).AddMonths(1);
            return new DateTime(proximoMes.Year, proximoMes.Month,
                Math.Min(cartaoFidelidade.DiaVencimento, DateTime.DaysInMonth(proximoMes.Year, proximoMes.Month)));
        }
    }
}
