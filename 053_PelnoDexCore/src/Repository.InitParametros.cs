/*
 * Builds the in-memory catalogue of per-company settings. InitEmpresaParametros replaces
 * EmpresaParametros and EmpresaParametrosById with new empty dictionaries, then calls
 * AddEmpresaParametro once per setting with a string key and an EmpresaParametroVO. Each VO
 * carries an Id, a menu taken from Menus, a caption, a value kind, an optional type name and a
 * default. Entity references pair TypeCode.Object with the encrypted FullName of an entity type.
 * Enum choices pair TypeCode.Empty with the encrypted AssemblyQualifiedName of an enum, and the
 * rest leave EntityFullName null and use a scalar TypeCode. A local counter, reset to 1 at each
 * menu group, numbers OrdemExibicao in the order the entries are written.
 */
using Veltatec.Base.Utils;
using PelnoDex.Core.Enums;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.EFD;
using PelnoDex.Domain.Enums.Servico.Ralbeto;
using PelnoDex.Domain.Enums.Sistema;
using System;
using System.Collections.Generic;

namespace PelnoDex.Core
{
    public static partial class Repository
    {
        /// <summary>
        /// Rebuilds the whole catalogue every time it runs. It takes no arguments and returns
        /// nothing; its effect is the two dictionaries it assigns plus whatever AddEmpresaParametro
        /// records for each entry. Every entry reads Menus by key, so Menus must already resolve
        /// 28, 207, 238, 241, 249, 265, 276, 294, 375, 378, 396, 409 and 456 before this is called.
        /// </summary>
        public static void InitEmpresaParametros()
        {
            // A new instance is assigned rather than the old one being cleared, so a repeat call
            // starts from empty. Code that kept a reference to the previous dictionary still sees
            // the previous contents. This same dictionary is the first argument of each
            // AddEmpresaParametro call below.
            EmpresaParametros = new Dictionary<string, EmpresaParametroVO>();
            // Keyed by double rather than by the string key. It is replaced at the same moment as
            // EmpresaParametros, so on a repeat call both start out empty together.
            EmpresaParametrosById = new Dictionary<double, EmpresaParametroVO>();

            // Running display counter shared by all the groups. Each group sets it back to 1, and
            // most entries use index++, which stores the current value and then advances it. For
            // example, the first Financeiro entry gets OrdemExibicao 1 and leaves index at 2. An
            // entry written with plain index stores the value without advancing it, as the
            // ClienteConsumidorGeral entry above does just before the reset.
            var index = 1;

            // CADASTRO PADRAO

            AddEmpresaParametro(EmpresaParametros, "ClienteConsumidorGeral", new EmpresaParametroVO()
            {
                Id = 28,
                Menu = Menus[28],
                Descricao = "Cliente Consumidor",
                Key = "ClienteConsumidorGeral",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(ClienteVW).FullName),
                DefaultValue = null,
                OrdemExibicao = index
            });

            // FINANCEIRO

            index = 1;

            // Position 1 of the Menus[207] group. Its Id is also 1, but the next three entries
            // carry Ids 67, 68 and 3 at positions 2, 3 and 4. So the order written here, not the
            // Id, is what OrdemExibicao records. The null DefaultValue means no record is selected
            // until one is configured.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoTransferenciaRegistradoraTesouraria", new EmpresaParametroVO()
            {
                Id = 1,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Transf. Registradora para Tesouraria",
                Key = "CentroCustoTransferenciaRegistradoraTesouraria",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 2, Id 67. The type name goes through EncryptUtils.Encrypt before it is
            // stored, so EntityFullName holds the encrypted text rather than the plain result of
            // typeof(FinanceiroCentroCustoVO).FullName.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoTransferenciaRegistradoraCreditoReceber", new EmpresaParametroVO()
            {
                Id = 67,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Transf. Registradora para Crédito Receber",
                Key = "CentroCustoTransferenciaRegistradoraCreditoReceber",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 3, Id 68. This differs from the previous entry only in its last word, in
            // both caption and Key. The Key literal, which is also the first argument, is what
            // tells the two settings apart.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoTransferenciaRegistradoraCreditoPagar", new EmpresaParametroVO()
            {
                Id = 68,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Transf. Registradora para Crédito Pagar",
                Key = "CentroCustoTransferenciaRegistradoraCreditoPagar",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 4, Id 3. Each source-and-destination pairing in these transfer keys is a
            // separate setting with its own Id and Key. Covering another pairing therefore means
            // adding a whole new entry, not reusing this one.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoTransferenciaTesourariaRegistradora", new EmpresaParametroVO()
            {
                Id = 3,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Transf. Tesouraria para Registradora",
                Key = "CentroCustoTransferenciaTesourariaRegistradora",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 5, Id 9. Source and destination in this key are the same kind, as they are
            // in the ContaBancariaContaBancaria entry at position 8.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoTransferenciaTesourariaTesouraria", new EmpresaParametroVO()
            {
                Id = 9,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Transf. Tesouraria para Tesouraria",
                Key = "CentroCustoTransferenciaTesourariaTesouraria",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 6, Id 2. Each OrdemExibicao comes from the running counter rather than a
            // literal. Moving or inserting an entry anywhere in this group therefore shifts the
            // position of every entry written after it.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoTransferenciaTesourariaContaBancaria", new EmpresaParametroVO()
            {
                Id = 2,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Transf. Tesouraria para Conta Bancária",
                Key = "CentroCustoTransferenciaTesourariaContaBancaria",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 7, Id 10. A new setting inserted just above this one would push it to 8 and
            // ContaBancariaContaBancaria from 8 to 9, with every later Financeiro entry moving up
            // by one.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoTransferenciaContaBancariaTesouraria", new EmpresaParametroVO()
            {
                Id = 10,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Transf. Conta Bancária para Tesouraria",
                Key = "CentroCustoTransferenciaContaBancariaTesouraria",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 8, Id 40, closing the run of transfer settings that began at position 1.
            // All eight reference the same entity type, FinanceiroCentroCustoVO.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoTransferenciaContaBancariaContaBancaria", new EmpresaParametroVO()
            {
                Id = 40,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Transf. Conta Bancária para Conta Bancária",
                Key = "CentroCustoTransferenciaContaBancariaContaBancaria",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 9, Id 8. The caption lists several situations in parentheses, but this is
            // one setting holding a single reference that covers all of them.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoPadraoRegistradora", new EmpresaParametroVO()
            {
                Id = 8,
                Menu = Menus[207],
                Descricao = "Centro de Custo das Registradoras (Padrão/Abert./Encerr.)",
                Key = "CentroCustoPadraoRegistradora",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 10, Id 91. A blank line follows, but nothing resets index there, so the
            // next entry continues at 11 within the same group.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoTroco", new EmpresaParametroVO()
            {
                Id = 91,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Troco",
                Key = "CentroCustoTroco",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });


            // Position 11, Id 90. Across this entry and the next, the Ids fall from 90 to 89 while
            // the positions rise from 11 to 12, another case where Id does not follow display
            // order.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoPagamentoDocumento", new EmpresaParametroVO()
            {
                Id = 90,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Pagamento de Documentos",
                Key = "CentroCustoPagamentoDocumento",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 12, Id 89, first of the receipt-related reference settings that run through
            // position 19.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoRecebimentoDocumento", new EmpresaParametroVO()
            {
                Id = 89,
                Menu = Menus[207],
                Descricao = "Centro de Custo  de Recebimento em Dinheiro",
                Key = "CentroCustoRecebimentoDocumento",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 13, Id 113. Ids 113 through 118 run consecutively across positions 13
            // through 18 because those entries are written in the same order as their Ids.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoRecebimentoCredito", new EmpresaParametroVO()
            {
                Id = 113,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Recebimento em Crédito",
                Key = "CentroCustoRecebimentoCredito",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 14, Id 114. Same shape as its neighbours: Object kind, encrypted
            // FinanceiroCentroCustoVO name, no default.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoRecebimentoCheque", new EmpresaParametroVO()
            {
                Id = 114,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Recebimento em Cheque",
                Key = "CentroCustoRecebimentoCheque",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 15, Id 115.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoRecebimentoDuplicata", new EmpresaParametroVO()
            {
                Id = 115,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Recebimento em Duplicata",
                Key = "CentroCustoRecebimentoDuplicata",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 16, Id 116. The key ends in Cartao, which keeps it apart from
            // FormaPagamentoCartao further down; that one references a different entity type.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoRecebimentoCartao", new EmpresaParametroVO()
            {
                Id = 116,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Recebimento em Cartão",
                Key = "CentroCustoRecebimentoCartao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 17, Id 117.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoRecebimentoVale", new EmpresaParametroVO()
            {
                Id = 117,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Recebimento em Vale",
                Key = "CentroCustoRecebimentoVale",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 18, Id 118, the last of the consecutive Id run that started at 113.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoRecebimentoBoleto", new EmpresaParametroVO()
            {
                Id = 118,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Recebimento em Boleto",
                Key = "CentroCustoRecebimentoBoleto",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 19, Id 207. The Id happens to equal the Menus key used by this entry, but
            // the two are separate fields set independently. Neither is derived from the other.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoRecebimentoPix", new EmpresaParametroVO()
            {
                Id = 207,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Recebimento em Pix",
                Key = "CentroCustoRecebimentoPix",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 20, Id 108. It is followed by CentroCustoMulta at 21 with Id 109.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoJuros", new EmpresaParametroVO()
            {
                Id = 108,
                Menu = Menus[207],
                Descricao = "Centro de Custo do Juros",
                Key = "CentroCustoJuros",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 21, Id 109, the last cost-centre reference before the payment-method
            // references begin.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoMulta", new EmpresaParametroVO()
            {
                Id = 109,
                Menu = Menus[207],
                Descricao = "Centro de Custo da Multa",
                Key = "CentroCustoMulta",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 22, Id 163, the first setting in this group that references
            // FinanceiroFormaPagamentoVO. The entity type named in EntityFullName, not the menu,
            // is what separates these from the cost-centre settings above.
            AddEmpresaParametro(EmpresaParametros, "FormaPagamentoCartao", new EmpresaParametroVO()
            {
                Id = 163,
                Menu = Menus[207],
                Descricao = "Forma de Pagamento de Cartão",
                Key = "FormaPagamentoCartao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroFormaPagamentoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 23, Id 164.
            AddEmpresaParametro(EmpresaParametros, "FormaPagamentoDuplicata", new EmpresaParametroVO()
            {
                Id = 164,
                Menu = Menus[207],
                Descricao = "Forma de Pagamento de Duplicata",
                Key = "FormaPagamentoDuplicata",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroFormaPagamentoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 24, Id 165. The blank line after it does not reset the counter.
            AddEmpresaParametro(EmpresaParametros, "FormaPagamentoCheque", new EmpresaParametroVO()
            {
                Id = 165,
                Menu = Menus[207],
                Descricao = "Forma de Pagamento de Cheque",
                Key = "FormaPagamentoCheque",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroFormaPagamentoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });


            // Position 25, Id 166, closing the four payment-method references, whose Ids run 163
            // to 166.
            AddEmpresaParametro(EmpresaParametros, "FormaPagamentoBoleto", new EmpresaParametroVO()
            {
                Id = 166,
                Menu = Menus[207],
                Descricao = "Forma de Pagamento de Boleto",
                Key = "FormaPagamentoBoleto",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroFormaPagamentoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 26, Id 33. This is a reference to a FinanceiroCedenteVO record with no
            // default chosen.
            AddEmpresaParametro(EmpresaParametros, "CedentePadrao", new EmpresaParametroVO()
            {
                Id = 33,
                Menu = Menus[207],
                Descricao = "Cedente Padrão",
                Key = "CedentePadrao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCedenteVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 27, Id 6, and the first Decimal setting. It sets DecimalPrecision to 5 and
            // builds its default with FormaterUtils.FormatDecimalENUS from zero instead of writing
            // a literal string. As with every non-reference setting here, EntityFullName is null.
            AddEmpresaParametro(EmpresaParametros, "TaxaJurosDiaria", new EmpresaParametroVO()
            {
                Id = 6,
                Menu = Menus[207],
                Descricao = "Taxa de Juros Diária",
                Key = "TaxaJurosDiaria",
                TypeCode = TypeCode.Decimal,
                DecimalPrecision = 5,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatDecimalENUS(0, 2),
                OrdemExibicao = index++
            });

            // Position 28, Id 7. It has the same Decimal shape as the entry above: precision 5 and
            // a formatted zero default.
            AddEmpresaParametro(EmpresaParametros, "TaxaMulta", new EmpresaParametroVO()
            {
                Id = 7,
                Menu = Menus[207],
                Descricao = "Taxa de Multa",
                Key = "TaxaMulta",
                TypeCode = TypeCode.Decimal,
                DecimalPrecision = 5,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatDecimalENUS(0, 2),
                OrdemExibicao = index++
            });

            // Position 29, Id 69. An Int32 setting whose default is
            // FormaterUtils.FormatInteger(0), so it starts at zero rather than empty.
            AddEmpresaParametro(EmpresaParametros, "CarenciaJurosMulta", new EmpresaParametroVO()
            {
                Id = 69,
                Menu = Menus[207],
                Descricao = "Carência de Juros/Multa",
                Key = "CarenciaJurosMulta",
                TypeCode = TypeCode.Int32,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatInteger(0),
                OrdemExibicao = index++
            });

            // Position 30, Id 5, and the first Boolean setting. Its default text comes from
            // FormaterUtils.FormatBoolean(false), the same helper every Boolean entry uses.
            AddEmpresaParametro(EmpresaParametros, "IsJurosComposto", new EmpresaParametroVO()
            {
                Id = 5,
                Menu = Menus[207],
                Descricao = "Juros Composto",
                Key = "IsJurosComposto",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 31, Id 57. One of the Boolean settings whose default is FormatBoolean(true)
            // rather than false.
            AddEmpresaParametro(EmpresaParametros, "ImprimirReciboNaBaixa", new EmpresaParametroVO()
            {
                Id = 57,
                Menu = Menus[207],
                Descricao = "Imprimir Recibo Na Baixa",
                Key = "ImprimirReciboNaBaixa",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // Position 32, Id 61, Boolean with a false default.
            AddEmpresaParametro(EmpresaParametros, "DataCancelamentoRecebimento", new EmpresaParametroVO()
            {
                Id = 61,
                Menu = Menus[207],
                Descricao = "Data do Cancelamento igual do Recebimento?",
                Key = "DataCancelamentoRecebimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 33, Id 63.
            AddEmpresaParametro(EmpresaParametros, "PagarContasLancamentoSeparados", new EmpresaParametroVO()
            {
                Id = 63,
                Menu = Menus[207],
                Descricao = "Realizar lançamento separados para pagamentos?",
                Key = "PagarContasLancamentoSeparados",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 34, Id 92. It is followed by Id 93 at position 35, one of the few places
            // where adjacent Ids and positions both step by one.
            AddEmpresaParametro(EmpresaParametros, "BaixaPessoasDiferentes", new EmpresaParametroVO()
            {
                Id = 92,
                Menu = Menus[207],
                Descricao = "Baixar de Pessoas Diferentes ao Mesmo Tempo?",
                Key = "BaixaPessoasDiferentes",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 35, Id 93.
            AddEmpresaParametro(EmpresaParametros, "BaixarDocumentosLancamentosSeparados", new EmpresaParametroVO()
            {
                Id = 93,
                Menu = Menus[207],
                Descricao = "Baixar Documentos em Lançamentos Separados?",
                Key = "BaixarDocumentosLancamentosSeparados",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 36, Id 103. The blank line after it leaves index untouched, so the next
            // entry is 37.
            AddEmpresaParametro(EmpresaParametros, "ContasReceberEscolherDataEmissao", new EmpresaParametroVO()
            {
                Id = 103,
                Menu = Menus[207],
                Descricao = "Escolher Data de Emissão do Contas à Receber?",
                Key = "ContasReceberEscolherDataEmissao",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });


            // Position 37, Id 106. It forms a pair with the ContasReceber variant that follows:
            // same caption pattern, different Key and Id.
            AddEmpresaParametro(EmpresaParametros, "ContasPagarRefaturarMesmaDataEmissaoVencimento", new EmpresaParametroVO()
            {
                Id = 106,
                Menu = Menus[207],
                Descricao = "Contas à Pagar Refaturar com Mesma Data de Emissão e Vencimento Original?",
                Key = "ContasPagarRefaturarMesmaDataEmissaoVencimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 38, Id 107.
            AddEmpresaParametro(EmpresaParametros, "ContasReceberRefaturarMesmaDataEmissaoVencimento", new EmpresaParametroVO()
            {
                Id = 107,
                Menu = Menus[207],
                Descricao = "Contas à Receber Refaturar com Mesma Data de Emissão e Vencimento Original?",
                Key = "ContasReceberRefaturarMesmaDataEmissaoVencimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 39, Id 134.
            AddEmpresaParametro(EmpresaParametros, "ContasReceberReciboImprimirAbertas", new EmpresaParametroVO()
            {
                Id = 134,
                Menu = Menus[207],
                Descricao = "Imprimir Abertas no Recibo?",
                Key = "ContasReceberReciboImprimirAbertas",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 40, Id 160.
            AddEmpresaParametro(EmpresaParametros, "ConsiderarDiaVencimentoCliente", new EmpresaParametroVO()
            {
                Id = 160,
                Menu = Menus[207],
                Descricao = "Considerar Dia de Vencimento do Cliente?",
                Key = "ConsiderarDiaVencimentoCliente",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 41, Id 178. A reference setting written after a run of Booleans. Position
            // comes from where an entry is written, not from its kind, so one group can mix kinds
            // freely.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoCancelamentoGeral", new EmpresaParametroVO()
            {
                Id = 178,
                Menu = Menus[207],
                Descricao = "Centro de Custo de Cancelamentos em Geral",
                Key = "CentroCustoCancelamentoGeral",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 42, Id 184. Boolean with a false default; it is paired with the
            // Encerramento entry that follows.
            AddEmpresaParametro(EmpresaParametros, "EnviarRalbetoAberturaRegistradora", new EmpresaParametroVO()
            {
                Id = 184,
                Menu = Menus[207],
                Descricao = "Enviar RALBETO na Abertura de Registradora?",
                Key = "EnviarRalbetoAberturaRegistradora",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 43, Id 185, the last Financeiro entry. Index is 44 after this call and is
            // set back to 1 before the next group starts.
            AddEmpresaParametro(EmpresaParametros, "EnviarRalbetoEncerramentoRegistradora", new EmpresaParametroVO()
            {
                Id = 185,
                Menu = Menus[207],
                Descricao = "Enviar RALBETO no Encerramento de Registradora?",
                Key = "EnviarRalbetoEncerramentoRegistradora",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // FORMA PAGAMENTO CARTAO

            index = 1;

            // Position 1 of the Menus[238] group, Id 11. It references FinanceiroCentroCustoVO
            // like the Financeiro entries but appears under a different menu.
            AddEmpresaParametro(EmpresaParametros, "CentralCreditoCentroCusto", new EmpresaParametroVO()
            {
                Id = 11,
                Menu = Menus[238],
                Descricao = "Centro de Custo da Central de Crédito",
                Key = "CentralCreditoCentroCusto",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 2, Id 12. An Int32 setting with a formatted zero default, so it has a
            // number even before it is configured.
            AddEmpresaParametro(EmpresaParametros, "DiasAntesVencimentoFechamentoFatura", new EmpresaParametroVO()
            {
                Id = 12,
                Menu = Menus[238],
                Descricao = "Dias antes do vencimento do cartão para fechamento de fatura",
                Key = "DiasAntesVencimentoFechamentoFatura",
                TypeCode = TypeCode.Int32,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatInteger(0),
                OrdemExibicao = index++
            });

            // EFD

            index = 1;

            // Position 1 of the Menus[249] group, Id 13. Among the TypeCode.Object entries in this
            // method, this is the only one whose DefaultValue is a non-null literal rather than
            // null. The literal is stored exactly as written.
            AddEmpresaParametro(EmpresaParametros, "RegimeFiscal", new EmpresaParametroVO()
            {
                Id = 13,
                Menu = Menus[249],
                Descricao = "Regime Fiscal",
                Key = "RegimeFiscal",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(EfdRegimeFiscalVO).FullName),
                DefaultValue = "1|",
                OrdemExibicao = index++
            });

            // Position 2, Id 14. A reference to a CertificadoDigitalVO record with no default.
            AddEmpresaParametro(EmpresaParametros, "CertificadoDigitalNFe", new EmpresaParametroVO()
            {
                Id = 14,
                Menu = Menus[249],
                Descricao = "Certificado Digital",
                Key = "CertificadoDigitalNFe",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(CertificadoDigitalVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 3, Id 15, and the first enum-backed setting, marked by TypeCode.Empty.
            // EntityFullName stores AssemblyQualifiedName, which unlike FullName also includes the
            // assembly name. The default is not a literal; EnumUtils.GetMaxValueAsString computes
            // it from PacoteLiberacaoNFe each time this method runs.
            AddEmpresaParametro(EmpresaParametros, "PacoteLiberacaoNFe", new EmpresaParametroVO()
            {
                Id = 15,
                Menu = Menus[249],
                Descricao = "Versão XML NFe",
                Key = "PacoteLiberacaoNFe",
                TypeCode = TypeCode.Empty,
                EntityFullName = EncryptUtils.Encrypt(typeof(PacoteLiberacaoNFe).AssemblyQualifiedName),
                DefaultValue = EnumUtils.GetMaxValueAsString<PacoteLiberacaoNFe>(),
                OrdemExibicao = index++
            });

            // Position 4, Id 16. The enum default is given as Convert.ToString(2), the text "2".
            // It is a number in text form rather than a member name.
            AddEmpresaParametro(EmpresaParametros, "AmbienteNFe", new EmpresaParametroVO()
            {
                Id = 16,
                Menu = Menus[249],
                Descricao = "Ambiente NFe",
                Key = "AmbienteNFe",
                TypeCode = TypeCode.Empty,
                EntityFullName = EncryptUtils.Encrypt(typeof(TipoAmbienteNFe).AssemblyQualifiedName),
                DefaultValue = Convert.ToString(2),
                OrdemExibicao = index++
            });

            // Position 5, Id 17. The enum default Convert.ToString(1) yields the text "1".
            AddEmpresaParametro(EmpresaParametros, "TipoImpressaoDANFE", new EmpresaParametroVO()
            {
                Id = 17,
                Menu = Menus[249],
                Descricao = "Modelo DANFE",
                Key = "TipoImpressaoDANFE",
                TypeCode = TypeCode.Empty,
                EntityFullName = EncryptUtils.Encrypt(typeof(TipoImpressaoDanfe).AssemblyQualifiedName),
                DefaultValue = Convert.ToString(1),
                OrdemExibicao = index++
            });

            // Position 6, Id 18. Same enum-backed shape, with a default of "1".
            AddEmpresaParametro(EmpresaParametros, "TipoEmissaoNFe", new EmpresaParametroVO()
            {
                Id = 18,
                Menu = Menus[249],
                Descricao = "Tipo Emissão NFe",
                Key = "TipoEmissaoNFe",
                TypeCode = TypeCode.Empty,
                EntityFullName = EncryptUtils.Encrypt(typeof(TipoEmissaoNFe).AssemblyQualifiedName),
                DefaultValue = Convert.ToString(1),
                OrdemExibicao = index++
            });

            // Position 7, Id 34. A String setting with a null default, so it stays empty until
            // entered.
            AddEmpresaParametro(EmpresaParametros, "SerieNFeVenda", new EmpresaParametroVO()
            {
                Id = 34,
                Menu = Menus[249],
                Descricao = "Série NFe Venda",
                Key = "SerieNFeVenda",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 8, Id 41. Int32 like CarenciaJurosMulta, but with a null default instead of
            // a formatted zero, so no starting number exists until one is configured.
            AddEmpresaParametro(EmpresaParametros, "NumeroInicialNFe", new EmpresaParametroVO()
            {
                Id = 41,
                Menu = Menus[249],
                Descricao = "Número Inicial NFe",
                Key = "NumeroInicialNFe",
                TypeCode = TypeCode.Int32,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 9, Id 99. Its Id is one higher than the next entry's, 98, although it comes
            // first, so Id order runs opposite to display order here.
            AddEmpresaParametro(EmpresaParametros, "SerieNFCeVenda", new EmpresaParametroVO()
            {
                Id = 99,
                Menu = Menus[249],
                Descricao = "Série NFCe Venda",
                Key = "SerieNFCeVenda",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 10, Id 98. Int32 with a null default, mirroring the NFe pair at positions 7
            // and 8.
            AddEmpresaParametro(EmpresaParametros, "NumeroInicialNFCe", new EmpresaParametroVO()
            {
                Id = 98,
                Menu = Menus[249],
                Descricao = "Número Inicial NFCe",
                Key = "NumeroInicialNFCe",
                TypeCode = TypeCode.Int32,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 11, Id 37. The caption literal differs from the Key; the Key is what
            // identifies the setting. It is a String with no default.
            AddEmpresaParametro(EmpresaParametros, "Token", new EmpresaParametroVO()
            {
                Id = 37,
                Menu = Menus[249],
                Descricao = "cIdToken",
                Key = "Token",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 12, Id 38. A String setting with no default.
            AddEmpresaParametro(EmpresaParametros, "CSC", new EmpresaParametroVO()
            {
                Id = 38,
                Menu = Menus[249],
                Descricao = "CSC",
                Key = "CSC",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 13, Id 49. A reference to a MensagemNFeVO record.
            AddEmpresaParametro(EmpresaParametros, "MensagemNfe", new EmpresaParametroVO()
            {
                Id = 49,
                Menu = Menus[249],
                Descricao = "Mensagem NFe",
                Key = "MensagemNfe",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(MensagemNFeVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 14, Id 50. The caption marks it as obsolete, yet it is still added and
            // still counted. Every EFD entry after it therefore sits one position later than it
            // would if this entry were removed.
            AddEmpresaParametro(EmpresaParametros, "ConsiderarRegraTributariaImportacao", new EmpresaParametroVO()
            {
                Id = 50,
                Menu = Menus[249],
                Descricao = "Considerar Regra Tributaria na Importação? (Obsoleto)",
                Key = "ConsiderarRegraTributariaImportacao",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 15, Id 51. References an EfdCfopVO record and is paired with the Propria
            // variant that follows.
            AddEmpresaParametro(EmpresaParametros, "CfopPadraoDevolucaoFornecedor", new EmpresaParametroVO()
            {
                Id = 51,
                Menu = Menus[249],
                Descricao = "CFOP Padrão de Devolução NF Fornecedor",
                Key = "CfopPadraoDevolucaoFornecedor",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(EfdCfopVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 16, Id 52. Same EfdCfopVO reference shape with a different Key.
            AddEmpresaParametro(EmpresaParametros, "CfopPadraoDevolucaoPropria", new EmpresaParametroVO()
            {
                Id = 52,
                Menu = Menus[249],
                Descricao = "CFOP Padrão de Devolução NF Própria",
                Key = "CfopPadraoDevolucaoPropria",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(EfdCfopVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 17, Id 55. Enum-backed over PerfilSpedFiscal with a default of "0".
            AddEmpresaParametro(EmpresaParametros, "PerfilSpedFiscal", new EmpresaParametroVO()
            {
                Id = 55,
                Menu = Menus[249],
                Descricao = "Perfil SPED Fiscal",
                Key = "PerfilSpedFiscal",
                TypeCode = TypeCode.Empty,
                EntityFullName = EncryptUtils.Encrypt(typeof(PerfilSpedFiscal).AssemblyQualifiedName),
                DefaultValue = Convert.ToString(0),
                OrdemExibicao = index++
            });

            // Position 18, Id 59. Boolean whose default is true.
            AddEmpresaParametro(EmpresaParametros, "VincularProdutosInativos", new EmpresaParametroVO()
            {
                Id = 59,
                Menu = Menus[249],
                Descricao = "Vincular Produtos Inativos?",
                Key = "VincularProdutosInativos",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // Position 19, Id 60.
            AddEmpresaParametro(EmpresaParametros, "EnviarEmailContador", new EmpresaParametroVO()
            {
                Id = 60,
                Menu = Menus[249],
                Descricao = "Enviar e-mail para o contador?",
                Key = "EnviarEmailContador",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 20, Id 65. The blank line after it does not reset the counter.
            AddEmpresaParametro(EmpresaParametros, "UsarDuasDatasSped", new EmpresaParametroVO()
            {
                Id = 65,
                Menu = Menus[249],
                Descricao = "Utilizar duas datas nos SPEDs?",
                Key = "UsarDuasDatasSped",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });


            // Position 21, Id 66. Boolean defaulting to true.
            AddEmpresaParametro(EmpresaParametros, "EfetuarPartilhaIcmsInterestadual", new EmpresaParametroVO()
            {
                Id = 66,
                Menu = Menus[249],
                Descricao = "Efetuar partilha ICMS interestadual?",
                Key = "EfetuarPartilhaIcmsInterestadual",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // Position 22, Id 94.
            AddEmpresaParametro(EmpresaParametros, "EscolherNotaFiscalContabilizaEstoque", new EmpresaParametroVO()
            {
                Id = 94,
                Menu = Menus[249],
                Descricao = "Escolher nota fiscais que contabilizam estoque?",
                Key = "EscolherNotaFiscalContabilizaEstoque",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });


            // Position 23, Id 100. The caption says the preference has been deactivated, but the
            // entry is still registered and still takes a position in the EFD order.
            AddEmpresaParametro(EmpresaParametros, "AliquotaSimples", new EmpresaParametroVO()
            {
                Id = 100,
                Menu = Menus[249],
                Descricao = "Alíquota Simples (Esta preferência foi desativada, use a Regra Tributária)",
                Key = "AliquotaSimples",
                TypeCode = TypeCode.Double,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatInteger(0),
                OrdemExibicao = index++
            });

            // Position 24, Id 101. It references RegraTributariaVO, as do the next entry and
            // RegraTributariaPadrao, each under its own Key.
            AddEmpresaParametro(EmpresaParametros, "RegraTributariaEntregaFuturaFaturamento", new EmpresaParametroVO()
            {
                Id = 101,
                Menu = Menus[249],
                Descricao = "Regra Tributária Entrega Futura Faturamento",
                Key = "RegraTributariaEntregaFuturaFaturamento",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(RegraTributariaVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 25, Id 102.
            AddEmpresaParametro(EmpresaParametros, "RegraTributariaEntregaFuturaEntrega", new EmpresaParametroVO()
            {
                Id = 102,
                Menu = Menus[249],
                Descricao = "Regra Tributária Entrega Futura Entrega",
                Key = "RegraTributariaEntregaFuturaEntrega",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(RegraTributariaVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 26, Id 110.
            AddEmpresaParametro(EmpresaParametros, "UtilizarValoresNFeDevolucaoFornecedor", new EmpresaParametroVO()
            {
                Id = 110,
                Menu = Menus[249],
                Descricao = "Usar Valores da NFe na Devolução de Fornecedor",
                Key = "UtilizarValoresNFeDevolucaoFornecedor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 27, Id 112.
            AddEmpresaParametro(EmpresaParametros, "ImprimirHistoricoClienteDANFE", new EmpresaParametroVO()
            {
                Id = 112,
                Menu = Menus[249],
                Descricao = "Imprimir Histórico do Cliente na DANFE",
                Key = "ImprimirHistoricoClienteDANFE",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 28, Id 131.
            AddEmpresaParametro(EmpresaParametros, "ChecarRegraTributariaNFFornecedor", new EmpresaParametroVO()
            {
                Id = 131,
                Menu = Menus[249],
                Descricao = "Checar Regra Tributária na NF Fornecedor",
                Key = "ChecarRegraTributariaNFFornecedor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 29, Id 133. A third RegraTributariaVO reference, kept apart from the two
            // entrega-futura ones by Key and Id.
            AddEmpresaParametro(EmpresaParametros, "RegraTributariaPadrao", new EmpresaParametroVO()
            {
                Id = 133,
                Menu = Menus[249],
                Descricao = "Regra Tributária Padrão",
                Key = "RegraTributariaPadrao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(RegraTributariaVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });


            // Position 30, Id 135.
            AddEmpresaParametro(EmpresaParametros, "CadastrarProdutoAtivoNFFornecedor", new EmpresaParametroVO()
            {
                Id = 135,
                Menu = Menus[249],
                Descricao = "Cadastrar Produto já Ativo na NF Fornecedor",
                Key = "CadastrarProdutoAtivoNFFornecedor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 31, Id 137. Boolean defaulting to true.
            AddEmpresaParametro(EmpresaParametros, "NfeAutorizarAutomaticamenteNaVenda", new EmpresaParametroVO()
            {
                Id = 137,
                Menu = Menus[249],
                Descricao = "Autorizar Automaticamente NFe na Venda",
                Key = "NfeAutorizarAutomaticamenteNaVenda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // Position 32, Id 138.
            AddEmpresaParametro(EmpresaParametros, "AgruparItensImportadosDaVenda", new EmpresaParametroVO()
            {
                Id = 138,
                Menu = Menus[249],
                Descricao = "Agrupar Itens Importados da Venda",
                Key = "AgruparItensImportadosDaVenda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 33, Id 142.
            AddEmpresaParametro(EmpresaParametros, "ConsiderarQtdTributavelNFFornecedor", new EmpresaParametroVO()
            {
                Id = 142,
                Menu = Menus[249],
                Descricao = "Considerar Qtd. Tributável na NF Fornecedor",
                Key = "ConsiderarQtdTributavelNFFornecedor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 34, Id 144.
            AddEmpresaParametro(EmpresaParametros, "GerarFaturamentoAoImportarNFFornecedor", new EmpresaParametroVO()
            {
                Id = 144,
                Menu = Menus[249],
                Descricao = "Gerar Faturamento ao Importar NF Fornecedor",
                Key = "GerarFaturamentoAoImportarNFFornecedor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 35, Id 147.
            AddEmpresaParametro(EmpresaParametros, "GerarArquivoLogServicoNFe", new EmpresaParametroVO()
            {
                Id = 147,
                Menu = Menus[249],
                Descricao = "Gerar Arquivo de Log nos Serviços de NFe",
                Key = "GerarArquivoLogServicoNFe",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 36, Id 148.
            AddEmpresaParametro(EmpresaParametros, "ImprimirNFSe", new EmpresaParametroVO()
            {
                Id = 148,
                Menu = Menus[249],
                Descricao = "Imprimir NFS-e",
                Key = "ImprimirNFSe",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 37, Id 149.
            AddEmpresaParametro(EmpresaParametros, "AtualizarNcmCestAoImportarNFFornecedor", new EmpresaParametroVO()
            {
                Id = 149,
                Menu = Menus[249],
                Descricao = "Atualizar o NCM e CEST ao Importar NF Fornecedor",
                Key = "AtualizarNcmCestAoImportarNFFornecedor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 38, Id 167. Boolean defaulting to true.
            AddEmpresaParametro(EmpresaParametros, "PreencherResponsavelTecnicoNFe", new EmpresaParametroVO()
            {
                Id = 167,
                Menu = Menus[249],
                Descricao = "Preencher Responsável Técnico na NFe/NFCe",
                Key = "PreencherResponsavelTecnicoNFe",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // Position 39, Id 171. The key is phrased as a negative, so a false default means the
            // behaviour it names is off.
            AddEmpresaParametro(EmpresaParametros, "NotaFiscalPropriaNaoContabilizaEstoquePorPadrao", new EmpresaParametroVO()
            {
                Id = 171,
                Menu = Menus[249],
                Descricao = "NF Própria Não Contabilizar Estoque Por Padrão?",
                Key = "NotaFiscalPropriaNaoContabilizaEstoquePorPadrao",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });


            // Position 40, Id 172.
            AddEmpresaParametro(EmpresaParametros, "NotaFiscalPropriaDescontoVendaEmbutidoValorLiquido", new EmpresaParametroVO()
            {
                Id = 172,
                Menu = Menus[249],
                Descricao = "Embutir Desconto da Venda no Valor Liquido da NF?",
                Key = "NotaFiscalPropriaDescontoVendaEmbutidoValorLiquido",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 41, Id 173.
            AddEmpresaParametro(EmpresaParametros, "NotaFiscalFornecedorFaturamentoValorExato", new EmpresaParametroVO()
            {
                Id = 173,
                Menu = Menus[249],
                Descricao = "Exigir Valor Exato no Faturamento de NF Fornecedor?",
                Key = "NotaFiscalFornecedorFaturamentoValorExato",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 42, Id 174. Boolean defaulting to true.
            AddEmpresaParametro(EmpresaParametros, "NotaFiscalFornecedorValidarDistribuicaoCombustivel", new EmpresaParametroVO()
            {
                Id = 174,
                Menu = Menus[249],
                Descricao = "Validar Distribuição de Combustivel ao Confirmar NF Fornecedor?",
                Key = "NotaFiscalFornecedorValidarDistribuicaoCombustivel",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // Position 43, Id 187.
            AddEmpresaParametro(EmpresaParametros, "SubstituirReferenciaFornecedorImportacao", new EmpresaParametroVO()
            {
                Id = 187,
                Menu = Menus[249],
                Descricao = "Substituir Referência de Produtos na Importação de Nota de Fornecedor?",
                Key = "SubstituirReferenciaFornecedorImportacao",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 44, Id 193. Its key starts with Desconsiderar and the one above with
            // Substituir; the two are independent Booleans with separate Ids.
            AddEmpresaParametro(EmpresaParametros, "DesconsiderarReferenciaFornecedorImportacao", new EmpresaParametroVO()
            {
                Id = 193,
                Menu = Menus[249],
                Descricao = "Desconsiderar Referência para Encontrar Produtos na Importação de Nota de Fornecedor?",
                Key = "DesconsiderarReferenciaFornecedorImportacao",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 45, Id 197.
            AddEmpresaParametro(EmpresaParametros, "AtivarNaoRealizarCalculosAoEditarItemNFFornecedor", new EmpresaParametroVO()
            {
                Id = 197,
                Menu = Menus[249],
                Descricao = "Ativar não realizar cálculos ao editar item de Nota de Fornecedor?",
                Key = "AtivarNaoRealizarCalculosAoEditarItemNFFornecedor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 46, Id 204.
            AddEmpresaParametro(EmpresaParametros, "DesconsiderarIcmsDesoneradoNoCalculoAoImportarNFFornecedor", new EmpresaParametroVO()
            {
                Id = 204,
                Menu = Menus[249],
                Descricao = "Desconsiderar ICMS Desonerado no cálculo na Importação de Nota de Fornecedor?",
                Key = "DesconsiderarIcmsDesoneradoNoCalculoAoImportarNFFornecedor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 47, Id 205.
            AddEmpresaParametro(EmpresaParametros, "ExcluirIcmsDaBaseCalculoPisCofins", new EmpresaParametroVO()
            {
                Id = 205,
                Menu = Menus[249],
                Descricao = "Excluir ICMS da base de cálculo do PIS/Cofins?",
                Key = "ExcluirIcmsDaBaseCalculoPisCofins",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 48, Id 208, the last EFD entry. It is Decimal with a default built by
            // FormatInteger(0), and index is reset after it for the next group.
            AddEmpresaParametro(EmpresaParametros, "AproveitamentoICMSSTPercentual", new EmpresaParametroVO()
            {
                Id = 208,
                Menu = Menus[249],
                Descricao = "Percentual de aproveitamento de crédito do ICSM ST",
                Key = "AproveitamentoICMSSTPercentual",
                TypeCode = TypeCode.Decimal,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatInteger(0),
                OrdemExibicao = index++
            });


            // FORMA PAGAMENTO PREFERENCIAS

            index = 1;

            // Position 1 of the Menus[265] group, Id 23. It opens eight cost-centre references
            // whose positions run 1 to 8.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoVendaDinheiro", new EmpresaParametroVO()
            {
                Id = 23,
                Menu = Menus[265],
                Descricao = "Centro de Custo Venda Dinheiro",
                Key = "CentroCustoVendaDinheiro",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 2, Id 39.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoVendaCredito", new EmpresaParametroVO()
            {
                Id = 39,
                Menu = Menus[265],
                Descricao = "Centro de Custo Venda Crédito",
                Key = "CentroCustoVendaCredito",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 3, Id 24. Ids 24 to 27 then run consecutively through position 6.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoVendaCheque", new EmpresaParametroVO()
            {
                Id = 24,
                Menu = Menus[265],
                Descricao = "Centro de Custo Venda Cheque",
                Key = "CentroCustoVendaCheque",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 4, Id 25.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoVendaDuplicata", new EmpresaParametroVO()
            {
                Id = 25,
                Menu = Menus[265],
                Descricao = "Centro de Custo Venda Duplicata",
                Key = "CentroCustoVendaDuplicata",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 5, Id 26.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoVendaCartao", new EmpresaParametroVO()
            {
                Id = 26,
                Menu = Menus[265],
                Descricao = "Centro de Custo Venda Cartão",
                Key = "CentroCustoVendaCartao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 6, Id 27.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoVendaVale", new EmpresaParametroVO()
            {
                Id = 27,
                Menu = Menus[265],
                Descricao = "Centro de Custo Venda Vale",
                Key = "CentroCustoVendaVale",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 7, Id 32.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoVendaBoleto", new EmpresaParametroVO()
            {
                Id = 32,
                Menu = Menus[265],
                Descricao = "Centro de Custo Venda Boleto",
                Key = "CentroCustoVendaBoleto",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 8, Id 206. Its Id sits next to 207, used by the Pix receipt setting in the
            // Financeiro group, though the two live under different menus.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoVendaPix", new EmpresaParametroVO()
            {
                Id = 206,
                Menu = Menus[265],
                Descricao = "Centro de Custo Venda Pix",
                Key = "CentroCustoVendaPix",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });



            // PREFERENCIAS

            AddEmpresaParametro(EmpresaParametros, "ExibirItensCanceladosDAV", new EmpresaParametroVO()
            {
                Id = 53,
                Menu = Menus[265],
                Descricao = "Exibir Itens Cancelados na Impressão DAV?",
                Key = "ExibirItensCanceladosDAV",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // The PREFERENCIAS comment above is not followed by a reset. The entry just before
            // this one therefore took position 9 and this one takes 10, so both parts share
            // Menus[265] and a single numbering.
            AddEmpresaParametro(EmpresaParametros, "IsRealizarAtendimentoSemEstoque", new EmpresaParametroVO()
            {
                Id = 58,
                Menu = Menus[265],
                Descricao = "Realizar Atendimento Sem Estoque?",
                Key = "IsRealizarAtendimentoSemEstoque",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 11, Id 95. Boolean defaulting to true.
            AddEmpresaParametro(EmpresaParametros, "InserirApenasUmProdutoPorAtendimento", new EmpresaParametroVO()
            {
                Id = 95,
                Menu = Menus[265],
                Descricao = "Agrupar Produtos Idênticos no Atendimento",
                Key = "InserirApenasUmProdutoPorAtendimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // Position 12, Id 96.
            AddEmpresaParametro(EmpresaParametros, "InserirProdutoAtendimentoLeitorCodigoBarras", new EmpresaParametroVO()
            {
                Id = 96,
                Menu = Menus[265],
                Descricao = "Inserir Produtos no Atendimento pelo Leitor(EAN)",
                Key = "InserirProdutoAtendimentoLeitorCodigoBarras",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 13, Id 97.
            AddEmpresaParametro(EmpresaParametros, "DevolucaoUnitariaCondicional", new EmpresaParametroVO()
            {
                Id = 97,
                Menu = Menus[265],
                Descricao = "Devolução de Condicional de Modo Unitário",
                Key = "DevolucaoUnitariaCondicional",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 14, Id 111.
            AddEmpresaParametro(EmpresaParametros, "IsCalculaPontoEquilibrioAtendimento", new EmpresaParametroVO()
            {
                Id = 111,
                Menu = Menus[265],
                Descricao = "Calcular o Ponto Equilíbrio do Atendimento?",
                Key = "IsCalculaPontoEquilibrioAtendimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 15, Id 136.
            AddEmpresaParametro(EmpresaParametros, "IsFinalizarVendaNoAtendimento", new EmpresaParametroVO()
            {
                Id = 136,
                Menu = Menus[265],
                Descricao = "Finalizar Venda No Atendimento?",
                Key = "IsFinalizarVendaNoAtendimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 16, Id 140.
            AddEmpresaParametro(EmpresaParametros, "PreencherComprador", new EmpresaParametroVO()
            {
                Id = 140,
                Menu = Menus[265],
                Descricao = "Obrigar Preenchimento de Comprador",
                Key = "PreencherComprador",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 17, Id 154. The same caption is used by UsaAcrescimoServicoAtendimento
            // under Menus[456]. Key and Id, not the caption, tell them apart.
            AddEmpresaParametro(EmpresaParametros, "UsaAcrescimoAtendimento", new EmpresaParametroVO()
            {
                Id = 154,
                Menu = Menus[265],
                Descricao = "Usa Acréscimo no Atendimento",
                Key = "UsaAcrescimoAtendimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 18, Id 155. It shares its caption with UsaOutrasDespesasServicoAtendimento
            // in the Menus[456] group.
            AddEmpresaParametro(EmpresaParametros, "UsaOutrasDespesasAtendimento", new EmpresaParametroVO()
            {
                Id = 155,
                Menu = Menus[265],
                Descricao = "Usa Outras Despesas no Atendimento",
                Key = "UsaOutrasDespesasAtendimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 19, Id 209. This is placed among lower Ids, which shows again that position
            // comes from where the entry is written.
            AddEmpresaParametro(EmpresaParametros, "UsaIpiAtendimento", new EmpresaParametroVO()
            {
                Id = 209,
                Menu = Menus[265],
                Descricao = "Usa IPI no Atendimento",
                Key = "UsaIpiAtendimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 20, Id 161.
            AddEmpresaParametro(EmpresaParametros, "PreencherVendedorItem", new EmpresaParametroVO()
            {
                Id = 161,
                Menu = Menus[265],
                Descricao = "Preencher Vendedor do Item",
                Key = "PreencherVendedorItem",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 21, Id 162.
            AddEmpresaParametro(EmpresaParametros, "RealizarPagamentoParcial", new EmpresaParametroVO()
            {
                Id = 162,
                Menu = Menus[265],
                Descricao = "Realizar Pagamento Parcial",
                Key = "RealizarPagamentoParcial",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 22, Id 175. It is paired with the Venda check that follows, Id 176.
            AddEmpresaParametro(EmpresaParametros, "VerificarEstoqueAntesPreVenda", new EmpresaParametroVO()
            {
                Id = 175,
                Menu = Menus[265],
                Descricao = "Verificar estoque antes de gerar Pré-Venda?",
                Key = "VerificarEstoqueAntesPreVenda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 23, Id 176.
            AddEmpresaParametro(EmpresaParametros, "VerificarEstoqueAntesVenda", new EmpresaParametroVO()
            {
                Id = 176,
                Menu = Menus[265],
                Descricao = "Verificar estoque antes de gerar Venda?",
                Key = "VerificarEstoqueAntesVenda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 24, Id 177. A negatively phrased key, so its false default leaves the
            // behaviour it names off.
            AddEmpresaParametro(EmpresaParametros, "NaoPedirSupervisorRetornoDav", new EmpresaParametroVO()
            {
                Id = 177,
                Menu = Menus[265],
                Descricao = "Não Pedir Senha de Supervisor no Retorno de DAV?",
                Key = "NaoPedirSupervisorRetornoDav",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 25, Id 179.
            AddEmpresaParametro(EmpresaParametros, "PedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos", new EmpresaParametroVO()
            {
                Id = 179,
                Menu = Menus[265],
                Descricao = "Pedir Senha de Supervisor Checando Estoque de Embalagens em Atendimentos em Aberto?",
                Key = "PedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 26, Id 182.
            AddEmpresaParametro(EmpresaParametros, "PedirSupervisorAoFinalizarAtendimentoComoCondicional", new EmpresaParametroVO()
            {
                Id = 182,
                Menu = Menus[265],
                Descricao = "Pedir Senha de Supervisor ao Finalizar Atendimento como Condicional?",
                Key = "PedirSupervisorAoFinalizarAtendimentoComoCondicional",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 27, Id 188. A reference to a FinanceiroRedeCartaoVO record.
            AddEmpresaParametro(EmpresaParametros, "RedeCartaoCreditoPadrao", new EmpresaParametroVO()
            {
                Id = 188,
                Menu = Menus[265],
                Descricao = "Rede de Cartão de Crédito Padrão",
                Key = "RedeCartaoCreditoPadrao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroRedeCartaoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 28, Id 189.
            AddEmpresaParametro(EmpresaParametros, "ExibirSomaPesoItensAtendimento", new EmpresaParametroVO()
            {
                Id = 189,
                Menu = Menus[265],
                Descricao = "Exibir a Soma do Peso dos Itens no Atendimento",
                Key = "ExibirSomaPesoItensAtendimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 29, Id 190.
            AddEmpresaParametro(EmpresaParametros, "UtilizarPrecoAtacadoQtdMinima", new EmpresaParametroVO()
            {
                Id = 190,
                Menu = Menus[265],
                Descricao = "Utilizar Preço de Atacado Após Quantidade Mínima",
                Key = "UtilizarPrecoAtacadoQtdMinima",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 30, Id 212, the last Menus[265] entry. It references ClienteVW, the same
            // entity type as ClienteConsumidorGeral, but as a separate setting.
            AddEmpresaParametro(EmpresaParametros, "ClienteZeDelivery", new EmpresaParametroVO()
            {
                Id = 212,
                Menu = Menus[265],
                Descricao = "Cliente Zé Delivery",
                Key = "ClienteZeDelivery",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(ClienteVW).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });


            //cobranca

            index = 1;

            // Position 1 of the Menus[276] group, Id 29. It begins three settings whose Ids, 29 to
            // 31, follow their positions.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoContratoImplantacaoCalsalio", new EmpresaParametroVO()
            {
                Id = 29,
                Menu = Menus[276],
                Descricao = "Centro Custo Implantação",
                Key = "CentroCustoContratoImplantacaoCalsalio",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 2, Id 30.
            AddEmpresaParametro(EmpresaParametros, "CentroCustoContratoMensalidadeCalsalio", new EmpresaParametroVO()
            {
                Id = 30,
                Menu = Menus[276],
                Descricao = "Centro Custo Mensalidade",
                Key = "CentroCustoContratoMensalidadeCalsalio",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCentroCustoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 3, Id 31. A FinanceiroCedenteVO reference separate from CedentePadrao.
            AddEmpresaParametro(EmpresaParametros, "CedenteContratoCalsalio", new EmpresaParametroVO()
            {
                Id = 31,
                Menu = Menus[276],
                Descricao = "Cedente Contrato",
                Key = "CedenteContratoCalsalio",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroCedenteVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });


            // PRODUTOS

            index = 1;

            // Position 1 of the Menus[294] group, Id 36. A reference to a TabelaPrecoVO record.
            // The blank line after it does not reset the counter.
            AddEmpresaParametro(EmpresaParametros, "TabelaPrecoPadrao", new EmpresaParametroVO()
            {
                Id = 36,
                Menu = Menus[294],
                Descricao = "Tabela de Preço Padrão",
                Key = "TabelaPrecoPadrao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(TabelaPrecoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });


            // Position 2, Id 42.
            AddEmpresaParametro(EmpresaParametros, "CadastrarProdutoImportacaoXml", new EmpresaParametroVO()
            {
                Id = 42,
                Menu = Menus[294],
                Descricao = "Cadastrar Produto ao Importar XML?",
                Key = "CadastrarProdutoImportacaoXml",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 3, Id 43. Enum-backed over FormacaoPrecoTipoEnum with a default of "0".
            AddEmpresaParametro(EmpresaParametros, "FormacaoPrecoTipo", new EmpresaParametroVO()
            {
                Id = 43,
                Menu = Menus[294],
                Descricao = "Formação de Preço Tipo?",
                Key = "FormacaoPrecoTipo",
                TypeCode = TypeCode.Empty,
                EntityFullName = EncryptUtils.Encrypt(typeof(FormacaoPrecoTipoEnum).AssemblyQualifiedName),
                DefaultValue = Convert.ToString(0),
                OrdemExibicao = index++
            });

            // Position 4, Id 44. It begins four Int32 settings, Ids 44 to 47, all with null
            // defaults, so none has a number until configured.
            AddEmpresaParametro(EmpresaParametros, "BalancaPrefixoEan", new EmpresaParametroVO()
            {
                Id = 44,
                Menu = Menus[294],
                Descricao = "Balança Prefixo EAN",
                Key = "BalancaPrefixoEan",
                TypeCode = TypeCode.Int32,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 5, Id 45.
            AddEmpresaParametro(EmpresaParametros, "BalancaTamanhoCodigo", new EmpresaParametroVO()
            {
                Id = 45,
                Menu = Menus[294],
                Descricao = "Balança Tamanho Código",
                Key = "BalancaTamanhoCodigo",
                TypeCode = TypeCode.Int32,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 6, Id 46.
            AddEmpresaParametro(EmpresaParametros, "BalancaPosicaoInicialPeso", new EmpresaParametroVO()
            {
                Id = 46,
                Menu = Menus[294],
                Descricao = "Balança Pos. Inicial Peso",
                Key = "BalancaPosicaoInicialPeso",
                TypeCode = TypeCode.Int32,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 7, Id 47, the last of the four Int32 settings without a default.
            AddEmpresaParametro(EmpresaParametros, "BalancaTamanhoPeso", new EmpresaParametroVO()
            {
                Id = 47,
                Menu = Menus[294],
                Descricao = "Balança Tamanho Peso",
                Key = "BalancaTamanhoPeso",
                TypeCode = TypeCode.Int32,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 8, Id 48. Boolean, unlike the Int32 settings with related keys just above
            // it.
            AddEmpresaParametro(EmpresaParametros, "BalancaImpressaoPorPeso", new EmpresaParametroVO()
            {
                Id = 48,
                Menu = Menus[294],
                Descricao = "Balança Impressão Peso",
                Key = "BalancaImpressaoPorPeso",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 9, Id 62.
            AddEmpresaParametro(EmpresaParametros, "UtilizaPrecoAtacado", new EmpresaParametroVO()
            {
                Id = 62,
                Menu = Menus[294],
                Descricao = "Utiliza Preço de Atacado?",
                Key = "UtilizaPrecoAtacado",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 10, Id 64.
            AddEmpresaParametro(EmpresaParametros, "UtilizaReferenciaBusca", new EmpresaParametroVO()
            {
                Id = 64,
                Menu = Menus[294],
                Descricao = "Utiliza Referência na Busca de Embalagens?",
                Key = "UtilizaReferenciaBusca",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 11, Id 132.
            AddEmpresaParametro(EmpresaParametros, "UtilizarTabelaPrecoPadraoEtiqueta", new EmpresaParametroVO()
            {
                Id = 132,
                Menu = Menus[294],
                Descricao = "Utilizar a Tabela de Preço Padrão nas Etiquetas?",
                Key = "UtilizarTabelaPrecoPadraoEtiqueta",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });


            // Position 12, Id 181.
            AddEmpresaParametro(EmpresaParametros, "CadastrarProdutoComDescontoNaVendaHabilitado", new EmpresaParametroVO()
            {
                Id = 181,
                Menu = Menus[294],
                Descricao = "Cadastrar Produtos com Desconto na Venda Habilitado por Padrão?",
                Key = "CadastrarProdutoComDescontoNaVendaHabilitado",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 13, Id 198. A String with a null default; it pairs with the Boolean that
            // follows.
            AddEmpresaParametro(EmpresaParametros, "BalancaCaminhoArquivoPadrao", new EmpresaParametroVO()
            {
                Id = 198,
                Menu = Menus[294],
                Descricao = "Caminho padrão para arquivos de balança",
                Key = "BalancaCaminhoArquivoPadrao",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 14, Id 199.
            AddEmpresaParametro(EmpresaParametros, "BalancaUsarCaminhoArquivoPadrao", new EmpresaParametroVO()
            {
                Id = 199,
                Menu = Menus[294],
                Descricao = "Usar caminho padrão para arquivos de balança?",
                Key = "BalancaUsarCaminhoArquivoPadrao",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 15, Id 200, the last Menus[294] entry before index is reset.
            AddEmpresaParametro(EmpresaParametros, "ExibirOpcoesBalancaAoEnviarCargaPDV", new EmpresaParametroVO()
            {
                Id = 200,
                Menu = Menus[294],
                Descricao = "Exibir opções de balança ao enviar carga de PDVs?",
                Key = "ExibirOpcoesBalancaAoEnviarCargaPDV",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // NOTIFICAÇÃO

            index = 1;

            // Position 1 of the Menus[375] group, Id 56. Boolean defaulting to true.
            AddEmpresaParametro(EmpresaParametros, "EnvioAutomaticoEmail", new EmpresaParametroVO()
            {
                Id = 56,
                Menu = Menus[375],
                Descricao = "Envio Automático de Email",
                Key = "EnvioAutomaticoEmail",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // Position 2, Id 19. A String with no default.
            AddEmpresaParametro(EmpresaParametros, "SmtpHostNFe", new EmpresaParametroVO()
            {
                Id = 19,
                Menu = Menus[375],
                Descricao = "SMTP Host",
                Key = "SmtpHostNFe",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 3, Id 20. Declared as String rather than an integer kind, so its value is
            // kept as text.
            AddEmpresaParametro(EmpresaParametros, "SmtpPortNFe", new EmpresaParametroVO()
            {
                Id = 20,
                Menu = Menus[375],
                Descricao = "SMTP Porta",
                Key = "SmtpPortNFe",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 4, Id 201.
            AddEmpresaParametro(EmpresaParametros, "SmtpUsuario", new EmpresaParametroVO()
            {
                Id = 201,
                Menu = Menus[375],
                Descricao = "Usuário",
                Key = "SmtpUsuario",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 5, Id 21.
            AddEmpresaParametro(EmpresaParametros, "SmtpEmail", new EmpresaParametroVO()
            {
                Id = 21,
                Menu = Menus[375],
                Descricao = "Email",
                Key = "SmtpEmail",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 6, Id 194.
            AddEmpresaParametro(EmpresaParametros, "SmtpReplayTo", new EmpresaParametroVO()
            {
                Id = 194,
                Menu = Menus[375],
                Descricao = "Email de Resposta",
                Key = "SmtpReplayTo",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 7, Id 22. Declared with TypeCode.Char and IsHideCharacters set to true, a
            // flag no other entry in this method assigns.
            AddEmpresaParametro(EmpresaParametros, "SmtpPasswordNFe", new EmpresaParametroVO()
            {
                Id = 22,
                Menu = Menus[375],
                Descricao = "SMTP Senha",
                Key = "SmtpPasswordNFe",
                TypeCode = TypeCode.Char,
                EntityFullName = null,
                DefaultValue = null,
                IsHideCharacters = true,
                OrdemExibicao = index++
            });

            AddEmpresaParametro(EmpresaParametros, "EnviarParaTodosEmailPessoa", new EmpresaParametroVO()
            {
                Id = 195,
                Menu = Menus[375],
                Descricao = "Enviar Para Todos os E-mail da Pessoa",
                Key = "EnviarParaTodosEmailPessoa",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 8 would follow from a plain count, but EnviarParaTodosEmailPessoa took 8,
            // so this takes 9. The next entry, ServicoApiRALBETO, takes 10.
            AddEmpresaParametro(EmpresaParametros, "PortaCOMSMS", new EmpresaParametroVO()
            {
                Id = 35,
                Menu = Menus[375],
                Descricao = "Porta COM RALBETO",
                Key = "PortaCOMSMS",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });


            // Enum-backed setting with a null default, so no RALBETO service is selected at first.
            AddEmpresaParametro(EmpresaParametros, "ServicoApiRALBETO", new EmpresaParametroVO()
            {
                Id = 168,
                Menu = Menus[375],
                Descricao = "Serviço de RALBETO",
                Key = "ServicoApiRALBETO",
                TypeCode = TypeCode.Empty,
                EntityFullName = EncryptUtils.Encrypt(typeof(RalbetoApiEnum).AssemblyQualifiedName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 11, Id 169. A String with no default.
            AddEmpresaParametro(EmpresaParametros, "LoginRALBETO", new EmpresaParametroVO()
            {
                Id = 169,
                Menu = Menus[375],
                Descricao = "Login Serviço de RALBETO",
                Key = "LoginRALBETO",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 12, Id 170. Declared as String with no default.
            AddEmpresaParametro(EmpresaParametros, "SenhaRALBETO", new EmpresaParametroVO()
            {
                Id = 170,
                Menu = Menus[375],
                Descricao = "Senha Serviço de  RALBETO (Token)",
                Key = "SenhaRALBETO",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });


            // Position 13, Id 183.
            AddEmpresaParametro(EmpresaParametros, "FonePadraoRalbetoNotificacao", new EmpresaParametroVO()
            {
                Id = 183,
                Menu = Menus[375],
                Descricao = "Telefone para Notificações de RALBETO do Sistema",
                Key = "FonePadraoRalbetoNotificacao",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 14, Id 130. An Int32 setting whose default is FormatInteger(15), the only
            // non-zero integer default in this group.
            AddEmpresaParametro(EmpresaParametros, "TimeOutRalbeto", new EmpresaParametroVO()
            {
                Id = 130,
                Menu = Menus[375],
                Descricao = "Time Out (segundos)",
                Key = "TimeOutRalbeto",
                TypeCode = TypeCode.Int32,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatInteger(15),
                OrdemExibicao = index++
            });

            // Position 15, Id 151. Boolean defaulting to true.
            AddEmpresaParametro(EmpresaParametros, "SmtpEnableSsl", new EmpresaParametroVO()
            {
                Id = 151,
                Menu = Menus[375],
                Descricao = "Ativar SSL",
                Key = "SmtpEnableSsl",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // OrdemExibicao is written before the other initializers, but initializer order does
            // not affect the result. It uses plain index, so it stores 16 without advancing. The
            // reset that follows means no later entry can collide with that value. The enum
            // default is "0".
            AddEmpresaParametro(EmpresaParametros, "DbBackupCompression", new EmpresaParametroVO()
            {
                Id = 203,
                OrdemExibicao = index,
                Menu = Menus[375],
                Descricao = "Compressão do Backup do Banco de Dados",
                Key = "DbBackupCompression",
                TypeCode = TypeCode.Empty,
                EntityFullName = EncryptUtils.Encrypt(typeof(DbBackupCompressionEnum).AssemblyQualifiedName),
                DefaultValue = Convert.ToString(0),
            });


            // New group for Menus[378], which holds a single entry.
            index = 1;

            // Position 1, Id 54, the only Menus[378] setting. Boolean defaulting to true.
            AddEmpresaParametro(EmpresaParametros, "BloquearIntercalarDiasLmc", new EmpresaParametroVO()
            {
                Id = 54,
                Menu = Menus[378],
                Descricao = "Bloquear Intercalar Dias LMC?",
                Key = "BloquearIntercalarDiasLmc",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // Reset for the Menus[396] group, which runs to position 32.
            index = 1;

            // Position 1, Id 70. A String with no default.
            AddEmpresaParametro(EmpresaParametros, "BancodeDados", new EmpresaParametroVO()
            {
                Id = 70,
                Menu = Menus[396],
                Descricao = "Banco de Dados",
                Key = "BancodeDados",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 2, Id 71.
            AddEmpresaParametro(EmpresaParametros, "NomeServidor", new EmpresaParametroVO()
            {
                Id = 71,
                Menu = Menus[396],
                Descricao = "Nome Servidor",
                Key = "NomeServidor",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 3, Id 72. The only DateTime setting here, with a null default.
            AddEmpresaParametro(EmpresaParametros, "DataLimiteAtualizacao", new EmpresaParametroVO()
            {
                Id = 72,
                Menu = Menus[396],
                Descricao = "Data Limite Atualização",
                Key = "DataLimiteAtualizacao",
                TypeCode = TypeCode.DateTime,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });


            // Position 4, Id 73. It begins a run whose Ids, 73 to 88, step alongside positions 4
            // to 19.
            AddEmpresaParametro(EmpresaParametros, "BuscaAutomaticaMobile", new EmpresaParametroVO()
            {
                Id = 73,
                Menu = Menus[396],
                Descricao = "Busca Automática",
                Key = "BuscaAutomaticaMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 5, Id 74.
            AddEmpresaParametro(EmpresaParametros, "EfetuarVendaMobile", new EmpresaParametroVO()
            {
                Id = 74,
                Menu = Menus[396],
                Descricao = "Efetuar Venda",
                Key = "EfetuarVendaMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 6, Id 75. The blank line after it does not reset the counter.
            AddEmpresaParametro(EmpresaParametros, "MostrarEstoqueNaVendaMobile", new EmpresaParametroVO()
            {
                Id = 75,
                Menu = Menus[396],
                Descricao = "Mostrar Estoque na Venda",
                Key = "MostrarEstoqueNaVendaMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });


            // Position 7, Id 76.
            AddEmpresaParametro(EmpresaParametros, "ComprovanteEfetuarVendaMobile", new EmpresaParametroVO()
            {
                Id = 76,
                Menu = Menus[396],
                Descricao = "Comprovante de Venda",
                Key = "ComprovanteEfetuarVendaMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 8, Id 77.
            AddEmpresaParametro(EmpresaParametros, "ImprimirNFVendaMobile", new EmpresaParametroVO()
            {
                Id = 77,
                Menu = Menus[396],
                Descricao = "Imprimir NF",
                Key = "ImprimirNFVendaMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 9, Id 78.
            AddEmpresaParametro(EmpresaParametros, "DanfeSimplificadoVendaMobile", new EmpresaParametroVO()
            {
                Id = 78,
                Menu = Menus[396],
                Descricao = "Danfe Simplificado",
                Key = "DanfeSimplificadoVendaMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });


            // Position 10, Id 79.
            AddEmpresaParametro(EmpresaParametros, "ChecaEstoqueVendaMobile", new EmpresaParametroVO()
            {
                Id = 79,
                Menu = Menus[396],
                Descricao = "Checar Estoque Venda",
                Key = "ChecaEstoqueVendaMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 11, Id 80.
            AddEmpresaParametro(EmpresaParametros, "EmitirBoletoVendaMobile", new EmpresaParametroVO()
            {
                Id = 80,
                Menu = Menus[396],
                Descricao = "Emitir Boleto Venda",
                Key = "EmitirBoletoVendaMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 12, Id 81.
            AddEmpresaParametro(EmpresaParametros, "PermitirAlteracaoPlanoMobile", new EmpresaParametroVO()
            {
                Id = 81,
                Menu = Menus[396],
                Descricao = "Permitir Alteração Plano Pag.",
                Key = "PermitirAlteracaoPlanoMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 13, Id 82. Declared as Int16 with a formatted zero default.
            AddEmpresaParametro(EmpresaParametros, "LinhasConsultaMobile", new EmpresaParametroVO()
            {
                Id = 82,
                Menu = Menus[396],
                Descricao = "Limite Linhas(Consulta)",
                Key = "LinhasConsultaMobile",
                TypeCode = TypeCode.Int16,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatInteger(0),
                OrdemExibicao = index++
            });

            // Position 14, Id 83.
            AddEmpresaParametro(EmpresaParametros, "MultiplosPrecosMobile", new EmpresaParametroVO()
            {
                Id = 83,
                Menu = Menus[396],
                Descricao = "Múltiplos Preços",
                Key = "MultiplosPrecosMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 15, Id 84.
            AddEmpresaParametro(EmpresaParametros, "PrecoPorClienteMobile", new EmpresaParametroVO()
            {
                Id = 84,
                Menu = Menus[396],
                Descricao = "Preços Por Cliente",
                Key = "PrecoPorClienteMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 16, Id 85.
            AddEmpresaParametro(EmpresaParametros, "ProdutosPorVendedorMobile", new EmpresaParametroVO()
            {
                Id = 85,
                Menu = Menus[396],
                Descricao = "Produtos Por Vendedor",
                Key = "ProdutosPorVendedorMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 17, Id 86.
            AddEmpresaParametro(EmpresaParametros, "PlanosPorClienteMobile", new EmpresaParametroVO()
            {
                Id = 86,
                Menu = Menus[396],
                Descricao = "Planos Por Cliente",
                Key = "PlanosPorClienteMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 18, Id 87.
            AddEmpresaParametro(EmpresaParametros, "EstoqueDemaisProdutosMobile", new EmpresaParametroVO()
            {
                Id = 87,
                Menu = Menus[396],
                Descricao = "Estoque Demais Produtos",
                Key = "EstoqueDemaisProdutosMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 19, Id 88, the end of the run where Id minus 69 gives the position.
            AddEmpresaParametro(EmpresaParametros, "ClientesPorVendedorMobile", new EmpresaParametroVO()
            {
                Id = 88,
                Menu = Menus[396],
                Descricao = "Clientes Por Vendedor",
                Key = "ClientesPorVendedorMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });



            // Position 20, Id 119. It begins a second run where Ids 119 to 129 step with positions
            // 20 to 30.
            AddEmpresaParametro(EmpresaParametros, "EfetuarPedidoMobile", new EmpresaParametroVO()
            {
                Id = 119,
                Menu = Menus[396],
                Descricao = "Efetuar Pedido",
                Key = "EfetuarPedidoMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 21, Id 120.
            AddEmpresaParametro(EmpresaParametros, "MostrarEstoquePedidoMobile", new EmpresaParametroVO()
            {
                Id = 120,
                Menu = Menus[396],
                Descricao = "Mostrar Estoque Pedido",
                Key = "MostrarEstoquePedidoMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 22, Id 121.
            AddEmpresaParametro(EmpresaParametros, "ChecarEstoquePedidoMobile", new EmpresaParametroVO()
            {
                Id = 121,
                Menu = Menus[396],
                Descricao = "Checar Estoque Pedido",
                Key = "ChecarEstoquePedidoMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 23, Id 122.
            AddEmpresaParametro(EmpresaParametros, "ImprimirComprovantePedidoMobile", new EmpresaParametroVO()
            {
                Id = 122,
                Menu = Menus[396],
                Descricao = "Imprimir Comprovante Pedido",
                Key = "ImprimirComprovantePedidoMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 24, Id 123.
            AddEmpresaParametro(EmpresaParametros, "UtilizarPlanoAvistaPedidoMobile", new EmpresaParametroVO()
            {
                Id = 123,
                Menu = Menus[396],
                Descricao = "Utilizar Plano à vista Pedido",
                Key = "UtilizarPlanoAvistaPedidoMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 25, Id 124.
            AddEmpresaParametro(EmpresaParametros, "AtualizarPrecoPedidoAbertoMobile", new EmpresaParametroVO()
            {
                Id = 124,
                Menu = Menus[396],
                Descricao = "Atualizar Preços Pedidos Aberto",
                Key = "AtualizarPrecoPedidoAbertoMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 26, Id 125.
            AddEmpresaParametro(EmpresaParametros, "EnviarEmailPedidoMobile", new EmpresaParametroVO()
            {
                Id = 125,
                Menu = Menus[396],
                Descricao = "Enviar Email Pedido",
                Key = "EnviarEmailPedidoMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 27, Id 126. A negatively phrased key with a false default.
            AddEmpresaParametro(EmpresaParametros, "NaoBloquearCadastroClientesNovosMobile", new EmpresaParametroVO()
            {
                Id = 126,
                Menu = Menus[396],
                Descricao = "Não Bloquear Cadastros Novos Clientes",
                Key = "NaoBloquearCadastroClientesNovosMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 28, Id 127. It relates by key to QtdDiasParaManterPedidosAntigosMobile at
            // position 32.
            AddEmpresaParametro(EmpresaParametros, "ExcluirPedidosAntigosMobile", new EmpresaParametroVO()
            {
                Id = 127,
                Menu = Menus[396],
                Descricao = "Excluir Pedidos Antigos",
                Key = "ExcluirPedidosAntigosMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 29, Id 128.
            AddEmpresaParametro(EmpresaParametros, "PesquisaCamposExtrasProdutosMobile", new EmpresaParametroVO()
            {
                Id = 128,
                Menu = Menus[396],
                Descricao = "Pesquisa Campos Extras Produtos",
                Key = "PesquisaCamposExtrasProdutosMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 30, Id 129.
            AddEmpresaParametro(EmpresaParametros, "PermiteDescontoFinalVendaMobile", new EmpresaParametroVO()
            {
                Id = 129,
                Menu = Menus[396],
                Descricao = "Permite Desconto Final Venda",
                Key = "PermiteDescontoFinalVendaMobile",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 31, Id 191. Decimal with a formatted zero default and no DecimalPrecision
            // assignment.
            AddEmpresaParametro(EmpresaParametros, "LimiteCreditoPadraoMobile", new EmpresaParametroVO()
            {
                Id = 191,
                Menu = Menus[396],
                Descricao = "Limite de Crédito Padrão",
                Key = "LimiteCreditoPadraoMobile",
                TypeCode = TypeCode.Decimal,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatDecimalENUS(0, 2),
                OrdemExibicao = index++
            });


            // Position 32, Id 196, the last Menus[396] entry. Int16 with a default built by
            // FormatInteger(30).
            AddEmpresaParametro(EmpresaParametros, "QtdDiasParaManterPedidosAntigosMobile", new EmpresaParametroVO()
            {
                Id = 196,
                Menu = Menus[396],
                Descricao = "Quantidade de dias para manter pedidos antigos",
                Key = "QtdDiasParaManterPedidosAntigosMobile",
                TypeCode = TypeCode.Int16,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatInteger(30),
                OrdemExibicao = index++
            });

            // Reset for the Menus[409] group, which runs to position 11.
            index = 1;

            // Position 1, Id 104.
            AddEmpresaParametro(EmpresaParametros, "BloquearVendaClienteConsumidor", new EmpresaParametroVO()
            {
                Id = 104,
                Menu = Menus[409],
                Descricao = "Bloquear Venda Cliente Consumidor?",
                Key = "BloquearVendaClienteConsumidor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });


            // Position 2, Id 105. A String with no default.
            AddEmpresaParametro(EmpresaParametros, "MensagemAgradecimentoSaidaCliente", new EmpresaParametroVO()
            {
                Id = 105,
                Menu = Menus[409],
                Descricao = "Mensagem Agradecimento",
                Key = "MensagemAgradecimentoSaidaCliente",
                TypeCode = TypeCode.String,
                EntityFullName = null,
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 3, Id 146. Boolean defaulting to true.
            AddEmpresaParametro(EmpresaParametros, "PedirLocalizacaoAoAbrirComanda", new EmpresaParametroVO()
            {
                Id = 146,
                Menu = Menus[409],
                Descricao = "Pedir Localização ao Abrir Comanda?",
                Key = "PedirLocalizacaoAoAbrirComanda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // Position 4, Id 145. Decimal with DecimalPrecision 2 and a formatted zero default.
            // The four Decimal entries here all share that shape.
            AddEmpresaParametro(EmpresaParametros, "TaxaServicoGarcom", new EmpresaParametroVO()
            {
                Id = 145,
                Menu = Menus[409],
                Descricao = "Taxa de Serviço de Garçom (%)",
                Key = "TaxaServicoGarcom",
                TypeCode = TypeCode.Decimal,
                DecimalPrecision = 2,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatDecimalENUS(0, 2),
                OrdemExibicao = index++
            });

            // Position 5, Id 180.
            AddEmpresaParametro(EmpresaParametros, "CouvertArtistico", new EmpresaParametroVO()
            {
                Id = 180,
                Menu = Menus[409],
                Descricao = "Couvert Artístico (R$)",
                Key = "CouvertArtistico",
                TypeCode = TypeCode.Decimal,
                DecimalPrecision = 2,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatDecimalENUS(0, 2),
                OrdemExibicao = index++
            });

            // Position 6, Id 210. Together with the next entry it gives two separate Decimal
            // settings, one whose caption marks a percentage and one marking a currency amount.
            AddEmpresaParametro(EmpresaParametros, "TaxaEntregaDeliveryPercentual", new EmpresaParametroVO()
            {
                Id = 210,
                Menu = Menus[409],
                Descricao = "Taxa Entrega (%)",
                Key = "TaxaEntregaDeliveryPercentual",
                TypeCode = TypeCode.Decimal,
                DecimalPrecision = 2,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatDecimalENUS(0, 2),
                OrdemExibicao = index++
            });

            // Position 7, Id 211.
            AddEmpresaParametro(EmpresaParametros, "TaxaEntregaDeliveryValor", new EmpresaParametroVO()
            {
                Id = 211,
                Menu = Menus[409],
                Descricao = "Taxa Entrega (R$)",
                Key = "TaxaEntregaDeliveryValor",
                TypeCode = TypeCode.Decimal,
                DecimalPrecision = 2,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatDecimalENUS(0, 2),
                OrdemExibicao = index++
            });

            // Position 8, Id 150. A reference to a VendedorVO record with no default.
            AddEmpresaParametro(EmpresaParametros, "VendedorPadraoTerminal", new EmpresaParametroVO()
            {
                Id = 150,
                Menu = Menus[409],
                Descricao = "Vendedor Padrão do Terminal?",
                Key = "VendedorPadraoTerminal",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(VendedorVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 9, Id 152.
            AddEmpresaParametro(EmpresaParametros, "LancarItensIndividualmenteGourmet", new EmpresaParametroVO()
            {
                Id = 152,
                Menu = Menus[409],
                Descricao = "Lançar Itens Individualmente?",
                Key = "LancarItensIndividualmenteGourmet",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 10, Id 153.
            AddEmpresaParametro(EmpresaParametros, "ImprimirCancelamentoComandaGourmet", new EmpresaParametroVO()
            {
                Id = 153,
                Menu = Menus[409],
                Descricao = "Imprimir Cancelamento de Comanda?",
                Key = "ImprimirCancelamentoComandaGourmet",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 11, Id 186, the last Menus[409] entry.
            AddEmpresaParametro(EmpresaParametros, "EnviarRalbetoCancelamentoComanda", new EmpresaParametroVO()
            {
                Id = 186,
                Menu = Menus[409],
                Descricao = "Enviar RALBETO no Cancelamento de Comandas?",
                Key = "EnviarRalbetoCancelamentoComanda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // CRM

            index = 1;

            // Position 1 of the Menus[241] group, Id 139. Menu keys are not written in ascending
            // order: 241 comes after 409 here.
            AddEmpresaParametro(EmpresaParametros, "AtendimentoDesistenciaMotivoPadrao", new EmpresaParametroVO()
            {
                Id = 139,
                Menu = Menus[241],
                Descricao = "Atendimento Desistência Motivo Padrão",
                Key = "AtendimentoDesistenciaMotivoPadrao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(AtendimentoDesistenciaMotivoVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 2, Id 141. A reference to a CanalVendaVO record.
            AddEmpresaParametro(EmpresaParametros, "CanalVendaPadrao", new EmpresaParametroVO()
            {
                Id = 141,
                Menu = Menus[241],
                Descricao = "Canal de Venda Padrão",
                Key = "CanalVendaPadrao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(CanalVendaVO).FullName),
                DefaultValue = null,
                OrdemExibicao = index++
            });

            // Position 3, Id 143.
            AddEmpresaParametro(EmpresaParametros, "PreencherCanalVenda", new EmpresaParametroVO()
            {
                Id = 143,
                Menu = Menus[241],
                Descricao = "Obrigar Preenchimento de Canal de Venda",
                Key = "PreencherCanalVenda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Reset for the final group, Menus[456].
            index = 1;

            // Position 1, Id 156. Its Ids 156 to 159 step with positions 1 to 4.
            AddEmpresaParametro(EmpresaParametros, "AtivarOrdemServico", new EmpresaParametroVO()
            {
                Id = 156,
                Menu = Menus[456],
                Descricao = "Ativar Ordem de Serviço",
                Key = "AtivarOrdemServico",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 2, Id 157. Boolean defaulting to true.
            AddEmpresaParametro(EmpresaParametros, "InserirApenasUmServicoPorAtendimento", new EmpresaParametroVO()
            {
                Id = 157,
                Menu = Menus[456],
                Descricao = "Agrupar Serviços Idênticos no Atendimento",
                Key = "InserirApenasUmServicoPorAtendimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });

            // Position 3, Id 158. Its caption matches UsaAcrescimoAtendimento in the Menus[265]
            // group, but its Key and Id are its own.
            AddEmpresaParametro(EmpresaParametros, "UsaAcrescimoServicoAtendimento", new EmpresaParametroVO()
            {
                Id = 158,
                Menu = Menus[456],
                Descricao = "Usa Acréscimo no Atendimento",
                Key = "UsaAcrescimoServicoAtendimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 4, Id 159.
            AddEmpresaParametro(EmpresaParametros, "UsaOutrasDespesasServicoAtendimento", new EmpresaParametroVO()
            {
                Id = 159,
                Menu = Menus[456],
                Descricao = "Usa Outras Despesas no Atendimento",
                Key = "UsaOutrasDespesasServicoAtendimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false),
                OrdemExibicao = index++
            });

            // Position 5, Id 192, and the last entry. index ends at 6 and goes out of scope when
            // the method returns, so nothing depends on that final value.
            AddEmpresaParametro(EmpresaParametros, "AutoPreencherTecnicoServico", new EmpresaParametroVO()
            {
                Id = 192,
                Menu = Menus[456],
                Descricao = "Preencher Automaticamente o Técnico do Serviço",
                Key = "AutoPreencherTecnicoServico",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true),
                OrdemExibicao = index++
            });
        }
    }
}
