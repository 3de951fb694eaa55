/*
 * Builds a grouped list of everything one operation moved or generated: cash register, treasury
 * and bank account movements, receivable installments of four document types, and credit and
 * voucher movements. GetMovimentacaoDetalhes runs one query per kind through the given entity
 * manager. Each query is bounded to the operation and its company. Every row becomes a
 * DetalheMovimentacao carrying a display text, value, date, time and movement type, and each
 * non-empty list is filed under a heading. GetWidgetMenu works the other way: it takes a kind
 * label, such as those set as Descricao on installments and credits, and returns the matching menu
 * entry. No state is kept between calls, so each call queries afresh.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Enums;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Widget.View;
using System.Collections.Generic;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    public static partial class ContasReceberRecebimentoBusiness
    {
        /// <summary>
        /// Collects every movement and receivable the given operation produced, grouped under a
        /// display heading per kind; a heading appears only when its kind has at least one entry,
        /// so an operation with no movements yields an empty dictionary, never null.
        /// </summary>
        public static Dictionary<string, List<DetalheMovimentacao>> GetMovimentacaoDetalhes(IEntityManager em, OperacaoVO operacao)
        {
            // Entries are added in a fixed order (registers, treasuries, bank accounts,
            // duplicatas, boletos, cards, cheques, credits, vouchers), and each heading is added
            // at most once, so Add cannot throw on a duplicate key.
            var result = new Dictionary<string, List<DetalheMovimentacao>>();

            // Only the listed columns are loaded, so any property read in the loops below must
            // also be listed in its ExpressionList or it will come back unfilled.
            RegistradoraMovimentacaoVW registradoraMovimentacaoVO = new RegistradoraMovimentacaoVW();
            // Only register movements of the Dinheiro faturamento type are listed here, while the
            // treasury and bank queries below carry no type filter. Every query reads both
            // operacao.Id and operacao.Empresa.Id, so the operation passed in must have its
            // company filled in.
            var registradoraMovimentacaoVOs = em
                .GetAllList(
                    registradoraMovimentacaoVO 
                    , ExpressionList.New(
                        () => registradoraMovimentacaoVO.Data
                        , () => registradoraMovimentacaoVO.Hora
                        , () => registradoraMovimentacaoVO.Saldo
                        , () => registradoraMovimentacaoVO.RegistradoraAbertura.Registradora.Id
                        , () => registradoraMovimentacaoVO.RegistradoraAbertura.Registradora.Descricao
                        , () => registradoraMovimentacaoVO.Observacao
                    )
                    , DetachedCriteria.New(
                         () => registradoraMovimentacaoVO.Operacao.Id == operacao.Id
                        , () => registradoraMovimentacaoVO.Operacao.Empresa.Id == operacao.Empresa.Id
                        , () => registradoraMovimentacaoVO.Tipo == FaturamentoTipoEnum.Dinheiro
                    )
                );

            // Each new VO instance serves only as the object that the projection and criteria
            // lambdas refer to. No values are set on it before the query runs.
            TesourariaMovimentacaoEspecieVO tesourariaMovimentacaoVO = new TesourariaMovimentacaoEspecieVO();
            // Treasury movements are matched on the same operation and company pair as register
            // movements. Tesouraria.Id and Descricao are projected because the label built below
            // prints both.
            var tesourariaMovimentacaoVOs = em
                .GetAllList(
                    tesourariaMovimentacaoVO
                    , ExpressionList.New(
                        () => tesourariaMovimentacaoVO.Data
                        , () => tesourariaMovimentacaoVO.Hora
                        , () => tesourariaMovimentacaoVO.Saldo
                        , () => tesourariaMovimentacaoVO.Tesouraria.Id
                        , () => tesourariaMovimentacaoVO.Tesouraria.Descricao
                        , () => tesourariaMovimentacaoVO.Observacao
                    )
                    , DetachedCriteria.New(
                         () => tesourariaMovimentacaoVO.Operacao.Id == operacao.Id
                        , () => tesourariaMovimentacaoVO.Operacao.Empresa.Id == operacao.Empresa.Id
                    )
                );

            ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacaoVO = new ContaBancariaMovimentacaoEspecieVO();
            // Like the treasury query, this one keeps every movement of the operation whatever its
            // type.
            var contaBancariaMovimentacaoVOs = em
                .GetAllList(
                    contaBancariaMovimentacaoVO
                    , ExpressionList.New(
                        () => contaBancariaMovimentacaoVO.Data
                        , () => contaBancariaMovimentacaoVO.Hora
                        , () => contaBancariaMovimentacaoVO.Saldo
                        , () => contaBancariaMovimentacaoVO.ContaBancaria.Id
                        , () => contaBancariaMovimentacaoVO.ContaBancaria.Agencia
                        , () => contaBancariaMovimentacaoVO.ContaBancaria.NumeroConta
                        , () => contaBancariaMovimentacaoVO.ContaBancaria.Descricao
                        , () => contaBancariaMovimentacaoVO.Observacao
                    )
                    , DetachedCriteria.New(
                         () => contaBancariaMovimentacaoVO.Operacao.Id == operacao.Id
                        , () => contaBancariaMovimentacaoVO.Operacao.Empresa.Id == operacao.Empresa.Id
                    )
                );

            // The same criteria object is reused for two queries that differ only in whether
            // ValeCredito is set, so each credit movement lands in exactly one of the two groups.
            CreditoMovimentacaoVO creditoMovimentacaoVO = new CreditoMovimentacaoVO();
            // Saldo, Data and Hora are the only fields the credit and voucher entries below read,
            // so nothing else of the credit movement is projected for them.
            var creditoMovimentacaoVOsCreditos = em
                .GetAllList(
                    creditoMovimentacaoVO
                    , ExpressionList.New(
                        () => creditoMovimentacaoVO.Saldo
                        , () => creditoMovimentacaoVO.Data
                        , () => creditoMovimentacaoVO.Hora
                    )
                    , DetachedCriteria.New(
                         () => creditoMovimentacaoVO.Operacao.Id == operacao.Id
                        , () => creditoMovimentacaoVO.Operacao.Empresa.Id == operacao.Empresa.Id
                        , () => creditoMovimentacaoVO.ValeCredito == null
                    )
                );

            // Movements tied to a ValeCredito are shown as vouchers.
            var creditoMovimentacaoVOsValeCreditos = em
                .GetAllList(
                    creditoMovimentacaoVO
                    , ExpressionList.New(
                        () => creditoMovimentacaoVO.Saldo
                        , () => creditoMovimentacaoVO.Data
                        , () => creditoMovimentacaoVO.Hora
                    )
                    , DetachedCriteria.New(
                         () => creditoMovimentacaoVO.Operacao.Id == operacao.Id
                        , () => creditoMovimentacaoVO.Operacao.Empresa.Id == operacao.Empresa.Id
                        , () => creditoMovimentacaoVO.ValeCredito != null
                    )
                );
            // The description combines the formatted register id, its description in brackets and
            // the movement note, which is why the register id and description are part of the
            // projection.
            var registradorasMovimentacoes = new List<DetalheMovimentacao>();
            // Entries keep the order in which the query returns them, because nothing here sorts
            // them. For example, a register with id 12, description Caixa and note Venda gives
            // "Registradora: " followed by the formatted 12, then " [Caixa] - Venda". A null note
            // leaves the text ending in " - ", because interpolation writes null as empty.
            foreach (RegistradoraMovimentacaoVW registradoraMovimentacao in registradoraMovimentacaoVOs)
            {
                registradorasMovimentacoes.Add(new DetalheMovimentacao()
                {
                    PrimaryKey = registradoraMovimentacao.PrimaryKey,
                    Descricao = $"Registradora: {FormaterUtils.FormatInteger(registradoraMovimentacao.RegistradoraAbertura.Registradora.Id)} [{registradoraMovimentacao.RegistradoraAbertura.Registradora.Descricao}] - {registradoraMovimentacao.Observacao}",
                    Valor = registradoraMovimentacao.Saldo,
                    DataEmissao = registradoraMovimentacao.Data,
                    HoraEmissao = registradoraMovimentacao.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Registradora
                });
            }
            // This Count check keeps empty groups out of the result, so a caller can rely on every
            // heading present having at least one row.
            if (registradorasMovimentacoes.Count > 0)
            {
                // The heading text is the key callers receive, so changing it changes what they
                // must look up.
                result.Add("Lançamentos em Registradoras", registradorasMovimentacoes);
            }

            var tesourariasMovimentacoes = new List<DetalheMovimentacao>();
            // Treasury entries follow the register pattern. For example, treasury 4 described
            // Cofre with note Sangria gives "Tesouraria: " plus the formatted 4, then " [Cofre] -
            // Sangria".
            foreach (TesourariaMovimentacaoEspecieVO tesourariaMovimentacao in tesourariaMovimentacaoVOs)
            {
                tesourariasMovimentacoes.Add(new DetalheMovimentacao()
                {
                    PrimaryKey = tesourariaMovimentacao.PrimaryKey,
                    Descricao = $"Tesouraria: {FormaterUtils.FormatInteger(tesourariaMovimentacao.Tesouraria.Id)} [{tesourariaMovimentacao.Tesouraria.Descricao}] - {tesourariaMovimentacao.Observacao}",
                    Valor = tesourariaMovimentacao.Saldo,
                    DataEmissao = tesourariaMovimentacao.Data,
                    HoraEmissao = tesourariaMovimentacao.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Tesouraria
                });
            }
            if (tesourariasMovimentacoes.Count > 0)
            {
                result.Add("Lançamentos em Tesourarias", tesourariasMovimentacoes);
            }

            var contasBancariasMovimentacoes = new List<DetalheMovimentacao>();
            // The bank account label shows description, branch and account number as "Description
            // Branch/Account", so all three must stay in the projection.
            foreach (ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacao in contaBancariaMovimentacaoVOs)
            {
                // For example, account 3 described Principal, with branch 0001, number 12345-6 and
                // note Depósito, gives "Conta: " plus the formatted 3, then " [Principal
                // 0001/12345-6] - Depósito".
                contasBancariasMovimentacoes.Add(new DetalheMovimentacao()
                {
                    PrimaryKey = contaBancariaMovimentacao.PrimaryKey,
                    Descricao = $"Conta: {FormaterUtils.FormatInteger(contaBancariaMovimentacao.ContaBancaria.Id)} [{contaBancariaMovimentacao.ContaBancaria.Descricao} {contaBancariaMovimentacao.ContaBancaria.Agencia}/{contaBancariaMovimentacao.ContaBancaria.NumeroConta}] - {contaBancariaMovimentacao.Observacao}",
                    Valor = contaBancariaMovimentacao.Saldo,
                    DataEmissao = contaBancariaMovimentacao.Data,
                    HoraEmissao = contaBancariaMovimentacao.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.ContaBancaria
                });
            }
            if (contasBancariasMovimentacoes.Count > 0)
            {
                result.Add("Lançamentos em Contas Bancárias", contasBancariasMovimentacoes);
            }

            // Receivables are linked through OperacaoGeradora rather than Operacao, and each
            // installment kind uses its own query filtered by TipoParcelaEnum; the four blocks
            // differ only in the type filter, label and heading.
            var duplicatas = new List<DetalheMovimentacao>();
            // Each installment query gets its own template VO, even though all four project the
            // same columns and differ only in the type they filter on.
            DocumentoParcelaReceberVO duplicataParcelaVO = new DocumentoParcelaReceberVO();
            // Situacao.Descricao is projected because every installment entry shows its status,
            // which the movement entries do not.
            IList<DocumentoParcelaReceberVO> duplicataParcelaVOs = em
                .GetAllList(
                     duplicataParcelaVO
                    , ExpressionList.New(
                        () => duplicataParcelaVO.DataEmissao
                        , () => duplicataParcelaVO.HoraEmissao
                        , () => duplicataParcelaVO.Situacao.Descricao
                        , () => duplicataParcelaVO.ValorCapitalTotal
                    )
                    , DetachedCriteria.New(
                        () => duplicataParcelaVO.OperacaoGeradora.Id == operacao.Id
                        , () => duplicataParcelaVO.OperacaoGeradora.Empresa.Id == operacao.Empresa.Id
                        , () => duplicataParcelaVO.Tipo == DocumentoTipoEnum.Duplicata
                    )
                );
            foreach (DocumentoParcelaReceberVO parcela in duplicataParcelaVOs)
            {
                // Descricao is a fixed label, not data from the row. GetWidgetMenu maps this same
                // string to a menu, so renaming it here breaks that lookup.
                duplicatas.Add(new DetalheMovimentacao()
                {
                    PrimaryKey = parcela.PrimaryKey,
                    Descricao = $"Duplicata",
                    Valor = parcela.ValorCapitalTotal,
                    DataEmissao = parcela.DataEmissao,
                    HoraEmissao = parcela.HoraEmissao,
                    Situacao = parcela.Situacao.Descricao,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Duplicata
                });
            }
            if (duplicatas.Count > 0)
            {
                // Duplicatas appear here only when the DocumentoTipoEnum.Duplicata filter matched
                // at least one installment generated by the operation.
                result.Add("Duplicatas", duplicatas);
            }

            var boletos = new List<DetalheMovimentacao>();
            DocumentoParcelaReceberVO boletoParcelaVO = new DocumentoParcelaReceberVO();
            // This query is the same as the one for duplicatas with only the document type
            // changed. Because each installment has a single Tipo, no installment is listed under
            // two headings.
            IList<DocumentoParcelaReceberVO> boletoParcelaVOs = em
                .GetAllList(
                     boletoParcelaVO
                    , ExpressionList.New(
                        () => boletoParcelaVO.DataEmissao
                        , () => boletoParcelaVO.HoraEmissao
                        , () => boletoParcelaVO.Situacao.Descricao
                        , () => boletoParcelaVO.ValorCapitalTotal
                    )
                    , DetachedCriteria.New(
                         () => boletoParcelaVO.OperacaoGeradora.Id == operacao.Id
                        , () => boletoParcelaVO.OperacaoGeradora.Empresa.Id == operacao.Empresa.Id
                        , () => boletoParcelaVO.Tipo == DocumentoTipoEnum.Boleto
                    )
                );
            foreach (DocumentoParcelaReceberVO parcela in boletoParcelaVOs)
            {
                // Value, dates and status come from the installment exactly as for duplicatas;
                // only the label and the movement type differ.
                boletos.Add(new DetalheMovimentacao()
                {
                    PrimaryKey = parcela.PrimaryKey,
                    Descricao = $"Boleto",
                    Valor = parcela.ValorCapitalTotal,
                    DataEmissao = parcela.DataEmissao,
                    HoraEmissao = parcela.HoraEmissao,
                    Situacao = parcela.Situacao.Descricao,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Boleto
                });
            }
            if (boletos.Count > 0)
            {
                result.Add("Boletos", boletos);
            }

            var cartoes = new List<DetalheMovimentacao>();
            DocumentoParcelaReceberVO cartaoParcelaVO = new DocumentoParcelaReceberVO();
            // Every card installment becomes its own entry, so an operation paid in three card
            // installments yields three rows here.
            IList<DocumentoParcelaReceberVO> cartaoParcelaVOs = em
                .GetAllList(
                     cartaoParcelaVO
                    , ExpressionList.New(
                        () => cartaoParcelaVO.DataEmissao
                        , () => cartaoParcelaVO.HoraEmissao
                        , () => cartaoParcelaVO.Situacao.Descricao
                        , () => cartaoParcelaVO.ValorCapitalTotal
                    )
                    , DetachedCriteria.New(
                         () => cartaoParcelaVO.OperacaoGeradora.Id == operacao.Id
                        , () => cartaoParcelaVO.OperacaoGeradora.Empresa.Id == operacao.Empresa.Id
                        , () => cartaoParcelaVO.Tipo == DocumentoTipoEnum.Cartao
                    )
                );
            foreach (DocumentoParcelaReceberVO parcela in cartaoParcelaVOs)
            {
                // The label carries the accent and so matches the "Cartão" case in GetWidgetMenu
                // exactly.
                cartoes.Add(new DetalheMovimentacao()
                {
                    PrimaryKey = parcela.PrimaryKey,
                    Descricao = $"Cartão",
                    Valor = parcela.ValorCapitalTotal,
                    DataEmissao = parcela.DataEmissao,
                    HoraEmissao = parcela.HoraEmissao,
                    Situacao = parcela.Situacao.Descricao,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Cartao
                });
            }
            if (cartoes.Count > 0)
            {
                result.Add("Cartões", cartoes);
            }

            var cheques = new List<DetalheMovimentacao>();
            DocumentoParcelaReceberVO chequeParcelaVO = new DocumentoParcelaReceberVO();
            // Cheques take ValorCapitalTotal as the entry value, like the other installment kinds,
            // so no other amount of the installment is shown.
            IList<DocumentoParcelaReceberVO> chequeParcelaVOs = em
                .GetAllList(
                     chequeParcelaVO
                    , ExpressionList.New(
                        () => chequeParcelaVO.DataEmissao
                        , () => chequeParcelaVO.HoraEmissao
                        , () => chequeParcelaVO.Situacao.Descricao
                        , () => chequeParcelaVO.ValorCapitalTotal
                    )
                    , DetachedCriteria.New(
                          () => chequeParcelaVO.OperacaoGeradora.Id == operacao.Id
                        , () => chequeParcelaVO.OperacaoGeradora.Empresa.Id == operacao.Empresa.Id
                        , () => chequeParcelaVO.Tipo == DocumentoTipoEnum.Cheque
                    )
                );
            foreach (DocumentoParcelaReceberVO parcela in chequeParcelaVOs)
            {
                cheques.Add(new DetalheMovimentacao()
                {
                    PrimaryKey = parcela.PrimaryKey,
                    Descricao = $"Cheque",
                    Valor = parcela.ValorCapitalTotal,
                    DataEmissao = parcela.DataEmissao,
                    HoraEmissao = parcela.HoraEmissao,
                    Situacao = parcela.Situacao.Descricao,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Cheque
                });
            }
            if (cheques.Count > 0)
            {
                result.Add("Cheques", cheques);
            }

            // Credit and voucher balances are shown with the sign inverted, so a stored balance of
            // -50.00 is displayed as 50.00 and a stored 50.00 as -50.00.
            var creditos = new List<DetalheMovimentacao>();
            // Credit entries never set Situacao, so it keeps whatever default DetalheMovimentacao
            // gives it, unlike the installment entries.
            foreach (CreditoMovimentacaoVO creditoMovimentacao in creditoMovimentacaoVOsCreditos)
            {
                // "Crédito" is also the label that GetWidgetMenu resolves to a menu, so both
                // places must keep the same spelling.
                creditos.Add(new DetalheMovimentacao()
                {
                    PrimaryKey = creditoMovimentacao.PrimaryKey,
                    Descricao = "Crédito",
                    Valor = creditoMovimentacao.Saldo * -1,
                    DataEmissao = creditoMovimentacao.Data,
                    HoraEmissao = creditoMovimentacao.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Credito
                });
            }
            if (creditos.Count > 0)
            {
                result.Add("Créditos", creditos);
            }

            var valeCreditos = new List<DetalheMovimentacao>();
            // Each voucher movement is shown as "Vale" with its balance inverted the same way as a
            // plain credit. For example, a stored 20.00 becomes -20.00.
            foreach (CreditoMovimentacaoVO creditoMovimentacao in creditoMovimentacaoVOsValeCreditos)
            {
                valeCreditos.Add(new DetalheMovimentacao()
                {
                    PrimaryKey = creditoMovimentacao.PrimaryKey,
                    Descricao = "Vale",
                    Valor = creditoMovimentacao.Saldo * -1,
                    DataEmissao = creditoMovimentacao.Data,
                    HoraEmissao = creditoMovimentacao.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Vale
                });
            }
            if (valeCreditos.Count > 0)
            {
                result.Add("Vales", valeCreditos);
            }

            // The dictionary holds at most nine headings, one per kind, and may be empty.
            return result;
        }

        /// <summary>
        /// Resolves the menu from the summary row's Tipo, so the string it carries must match one
        /// of the labels handled below.
        /// </summary>
        public static MenuVO GetWidgetMenu(WidgetContasReceberResumoVW contasReceberResumoVW)
        {
            // The summary row must not be null, since its Tipo is read with no check.
            return GetWidgetMenu(contasReceberResumoVW.Tipo);
        }

        /// <summary>
        /// Maps a receivable kind label to its menu entry; the labels match the Descricao values
        /// used for the installments and credits above, including the accented "Cartão" and
        /// "Crédito".
        /// </summary>
        public static MenuVO GetWidgetMenu(string tipo)
        {
            // The match is exact and case-sensitive, so a label without its accent, or any other
            // variation, falls through to the default.
            switch (tipo)
            {
                // Each known label returns the menu stored in Repository.Menus under a fixed
                // numeric key; the d suffix makes these keys double literals.
                case "Boleto":
                    return Repository.Menus[197d];
                case "Duplicata":
                    return Repository.Menus[194d];
                case "Cheque":
                    return Repository.Menus[198d];
                case "Cartão":
                    return Repository.Menus[199d];
                // "Vale" has no case here, so vouchers get no menu even though they are listed as
                // a group above.
                case "Crédito":
                    return Repository.Menus[390d];
                // Callers must handle a null menu for any unrecognised kind.
                default:
                    return null;
            }
        }
    }
}
