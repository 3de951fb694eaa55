/*
 * Holds one record's key, description, amount, date text, optional state, a generated invoice
 * detail and an operation, and renders its state as styled text. GetSituacaoEstorno builds a bold
 * "Estado: " label followed by the state's description, coloured according to the state.
 */
using PelnoDex.Domain.Enums.Atendimento;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System.Drawing;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public class DetalheEstornoDevolucao
    {
        public string PrimaryKey { get; set; }

        public string Descricao { get; set; }

        public decimal Valor { get; set; }

        public string DataEstorno { get; set; }

        /// <summary>
        /// Nullable: when null, GetSituacaoEstorno returns an empty string and nothing is rendered.
        /// </summary>
        public EstornoEstadoEnum? Situacao { get; set; }

        public DetalheNotaFiscalPropria DetalheNotaFiscalPropriaGerada { get; set; }

        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Concatenates the output of separate renderer Print calls, all bold at the given font
        /// size. For example, Cancelado yields a black "Estado: ", then the description in red,
        /// then " - ".
        /// </summary>
        public string GetSituacaoEstorno(int fontSize = 11)
        {
            string situacao = "";

            if (Situacao != null)
            {
                situacao = new CustomTextRenderer()
                {
                    FontSize = fontSize,
                    FontWeight = FontWeight.Bold,
                    Color = Color.Black,
                    TextRenderer = new DoubleRenderer()
                }.Print("Estado: ");

                // Both invoiced states share green, so they cannot be told apart by colour.
                if (Situacao == EstornoEstadoEnum.Faturado || Situacao == EstornoEstadoEnum.FaturadoNfe)
                {
                    situacao += new CustomTextRenderer()
                    {
                        FontSize = fontSize,
                        FontWeight = FontWeight.Bold,
                        Color = Color.Green,
                        TextRenderer = new DoubleRenderer()
                    }.Print(Situacao.Description());
                }
                else if (Situacao == EstornoEstadoEnum.Cancelado)
                {
                    situacao += new CustomTextRenderer()
                    {
                        FontSize = fontSize,
                        FontWeight = FontWeight.Bold,
                        Color = Color.Red,
                        TextRenderer = new DoubleRenderer()
                    }.Print(Situacao.Description());
                }
                else
                {
                    // Every state other than Faturado, FaturadoNfe and Cancelado falls here and is
                    // shown in medium blue.
                    situacao += new CustomTextRenderer()
                    {
                        FontSize = fontSize,
                        FontWeight = FontWeight.Bold,
                        Color = Color.MediumBlue,
                        TextRenderer = new DoubleRenderer()
                    }.Print(Situacao.Description());
                }

                // Plain unstyled separator, appended only when a state was printed, so an empty
                // result carries no stray dash.
                situacao += " - ";
            }

            return situacao;
        }
    }
}
