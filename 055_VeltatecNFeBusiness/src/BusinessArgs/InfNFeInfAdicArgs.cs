/*
 * Holds the additional-information section as three lists: fiscal notes, complementary text lines,
 * and field/text observations. The fiscal and complementary lists hide List.Add with versions that
 * drop null or empty values and trim what they keep. The complementary list's helpers build
 * labelled lines from ids, names and tax figures and route them through that filtered Add. All
 * three lists are created in the constructor, and only the fiscal list has a public setter.
 */
using Veltatec.Base.Utils;
using System;
using System.Collections.Generic;
using System.Text;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeInfAdicArgs
    {
        public InfNFeInfAdicInfCplCollectionArgs InformacoesComplemetares { get; }
        public InfNFeInfAdicInfAdFiscoCollectionArgs InformacoesAdicionaisFisco { get; set; }
        public InfNFeInfAdicObsContCollectionArgs ObservacoesContribuinte { get; }

        public InfNFeInfAdicArgs()
        {
            this.InformacoesAdicionaisFisco = new InfNFeInfAdicInfAdFiscoCollectionArgs();
            this.InformacoesComplemetares = new InfNFeInfAdicInfCplCollectionArgs();
            this.ObservacoesContribuinte = new InfNFeInfAdicObsContCollectionArgs();
        }

        public class InfNFeInfAdicInfAdFiscoCollectionArgs : List<string>
        {
            /// <summary>
            /// Uses new, not override: calls through a List&lt;string&gt; or IList&lt;string&gt;
            /// reference reach the base Add and skip both the empty check and the formatting.
            /// </summary>
            public new void Add(string value)
            {
                if (!string.IsNullOrEmpty(value))
                    base.Add(FormaterUtils.FormatString(value).TrimStart().TrimEnd());
            }
        }

        public class InfNFeInfAdicInfCplCollectionArgs : List<string>
        {
            public void AddMd5(string md5)
            {
                // Any existing line containing MD-5 blocks a second entry, so only the first hash
                // added is kept.
                if (!string.IsNullOrEmpty(md5) && !this.Exists(s => s.Contains("MD-5")))
                    Add($"MD-5: {md5}");
            }

            public void AddDav(double? davId)
            {
                // A null id fails the lifted comparison and adds nothing. The DAV check matches
                // any existing line containing those letters, not only lines added here. For an id
                // that formats as 42, the line is DAV followed by 42 left-padded with zeros to ten
                // characters.
                if (davId > 0 && !this.Exists(s => s.Contains("DAV")))
                    Add($"DAV{StringUtils.PadLeftZero(FormaterUtils.FormatDoubleOrLong(davId, -1), 10)}");
            }

            public void AddPreVenda(double? preVendaId)
            {
                // Unlike AddDav there is no duplicate check, so repeated calls add repeated PV
                // lines.
                if (preVendaId > 0)
                    Add($"PV{StringUtils.PadLeftZero(FormaterUtils.FormatDoubleOrLong(preVendaId, -1), 10)}");
            }

            public void AddVendaPdv(double? vendaId)
            {
                // The double is interpolated with default formatting, so a whole value such as 15
                // prints as 15.
                if (vendaId > 0)
                    Add($"Pedido PDV: {vendaId}");
            }


            public void AddVendaAutoatendimento(double? autoatendimentoId)
            {
                if (autoatendimentoId > 0)
                    Add($"Pedido Autoatendimento: {autoatendimentoId}");
            }

            public void AddPedidoZeDelivery(string zeDeliveryPedidoId)
            {
                if (!string.IsNullOrEmpty(zeDeliveryPedidoId))
                    Add($"Pedido Ze: {zeDeliveryPedidoId}");
            }

            public void AddOperador(string nomeOperador)
            {
                if (!string.IsNullOrEmpty(nomeOperador))
                    Add($"Operador: {nomeOperador}");
            }

            public void AddVendedor(string nomeVendedor)
            {
                if (!string.IsNullOrEmpty(nomeVendedor))
                    Add($"Vendedor: {nomeVendedor}");
            }

            public void AddComprador(string nomeComprador)
            {
                if (!string.IsNullOrEmpty(nomeComprador))
                    Add($"Comprador: {nomeComprador}");
            }

            public void AddTerminal(string hostNmane)
            {
                if (!string.IsNullOrEmpty(hostNmane))
                    Add($"Terminal: {hostNmane}");
            }

            public void AddChamadaSenhaAtendimento(int? chamadaSenha)
            {
                // A null, zero or negative value adds nothing.
                if (chamadaSenha > 0)
                    Add($"Senha: {chamadaSenha}");
            }

            public void AddTributosAproximados(decimal impostoAproximadoFederalValor, decimal impostoAproximadoEstadualValor)
            {
                // Nothing guards this line, so it is always added, even when both values are zero.
                Add($"Trib aprox R$: {FormaterUtils.FormatNumber(impostoAproximadoFederalValor, 2, 0)} Federal e {FormaterUtils.FormatNumber(impostoAproximadoEstadualValor, 2, 0)} Estadual - Fonte IBPT");
            }

            public void AddTributosAproximados(decimal impostoAproximadoFederalValor, decimal impostoAproximadoEstadualValor, decimal impostoAproximadoMunicipalValor)
            {
                Add($"Trib aprox R$: {FormaterUtils.FormatNumber(impostoAproximadoFederalValor, 2, 0)} Federal, {FormaterUtils.FormatNumber(impostoAproximadoEstadualValor, 2, 0)} Estadual e {FormaterUtils.FormatNumber(impostoAproximadoMunicipalValor, 2, 0)} Municipal - Fonte IBPT");
            }

            public void AddPermiteAproveitamentoCreditoIcms(decimal aproveitamentoIcmsStPercentual, decimal aproveitamentoIcmsStValor)
            {
                // If either figure is zero the message is skipped; negative values still pass this
                // check.
                if (aproveitamentoIcmsStPercentual == 0 || aproveitamentoIcmsStValor == 0)
                    return;

                // The sentence is built in two parts, with the value formatted as currency and the
                // rate as a decimal followed by a percent sign.
                var msg = new StringBuilder();
                msg.AppendFormat("Documento emitido por ME ou EPP optante pelo Simples Nacional. Permite o aproveitamento do credito de ICMS no valor de {0} ", FormaterUtils.FormatCurrency(aproveitamentoIcmsStValor, 2));
                msg.AppendFormat("corresponde a aliquota de {0}%, nos termos do art. 23 da LC 123/2006.", FormaterUtils.FormatDecimal(aproveitamentoIcmsStPercentual));
                Add(msg.ToString());
            }

            public new void Add(string value)
            {
                // Every complementary line, including those from the helpers above, passes through
                // here, so null or empty text is dropped and kept text is trimmed.
                if (!string.IsNullOrEmpty(value))
                    base.Add(value.Trim());
            }
        }

        public class InfNFeInfAdicObsCont
        {
            public string Campo { get; set; }
            public string Texto { get; set; }
        }

        public class InfNFeInfAdicObsContCollectionArgs : List<InfNFeInfAdicObsCont>
        {
            /// <summary>
            /// An overload, not a hidden Add, so the base Add taking an observation object is still
            /// available and unfiltered.
            /// </summary>
            public void Add(string campo, string texto)
            {
                base.Add(new InfNFeInfAdicObsCont { Campo = campo, Texto = texto });
            }

            public void AddFormaPagamento(int id, string descricao, int parcelas, decimal valor)
            {
                // Throws if descricao is null, because Trim is called on it directly. For id 2 the
                // field name is FPag2, and the text is passed through StrMax with a limit of 60.
                var text = $"{descricao.Trim()} | {parcelas}X | {FormaterUtils.FormatDecimal(valor)}";
                Add($"FPag{id}", text.StrMax(60));
            }
        }
    }
}
