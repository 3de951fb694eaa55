/*
 * Holds the summary data shown for a nota fiscal (key, description, value, issue date as text,
 * state and linked operation) and builds a formatted state label from it. GetSituacaoNota joins a
 * bold black "Estado: " prefix, the state's Description() text in a state-dependent colour, and a
 * " - " separator, or returns an empty string when there is no state.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;
using System.Drawing;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public class DetalheNotaFiscalPropria
    {
        public string PrimaryKey { get; set; }
        public string Descricao { get; set; }
        public decimal Valor { get; set; }
        public string DataEmissao { get; set; }
        public NotaFiscalPropriaEstado? Situacao { get; set; }
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// size sets the font size of both rendered pieces and defaults to 11.
        /// </summary>
        public string GetSituacaoNota(int size = 11)
        {
            // Stays empty when Situacao has no value, so the method then returns "" rather than
            // null and prints no prefix or separator.
            string situacaoNota = "";
            if (Situacao.HasValue)
            {
                situacaoNota = new CustomTextRenderer() { FontSize = size, FontWeight = FontWeight.Bold, Color = Color.Black, TextRenderer = new DoubleRenderer() }.Print("Estado: ");
                if (Situacao == NotaFiscalPropriaEstado.Autorizada)
                {
                    // Autorizada is the only state printed in green.
                    situacaoNota += new CustomTextRenderer() { FontSize = size, FontWeight = FontWeight.Bold, Color = Color.Green, TextRenderer = new DoubleRenderer() }.Print(Situacao.Description());
                }
                else if (Situacao == NotaFiscalPropriaEstado.Rejeitada || Situacao == NotaFiscalPropriaEstado.Cancelada)
                {
                    // Rejeitada and Cancelada share red.
                    situacaoNota += new CustomTextRenderer() { FontSize = size, FontWeight = FontWeight.Bold, Color = Color.Red, TextRenderer = new DoubleRenderer() }.Print(Situacao.Description());
                }
                else
                {
                    // Every other state falls through to medium blue.
                    situacaoNota += new CustomTextRenderer() { FontSize = size, FontWeight = FontWeight.Bold, Color = Color.MediumBlue, TextRenderer = new DoubleRenderer() }.Print(Situacao.Description());
                }
                // The separator is appended only after a state was printed, so Autorizada yields
                // "Estado: " + green description + " - ".
                situacaoNota += " - ";
            }
            return situacaoNota;
        }
    }
}
