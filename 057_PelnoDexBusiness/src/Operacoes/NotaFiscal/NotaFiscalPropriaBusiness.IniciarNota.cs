/*
 * Creates and saves a new NotaFiscalPropriaVO for model 55 or 65, and provides helpers that check
 * whether a key is already in use and that count or total a note's items. IniciarNotaPropria
 * validates the arguments and normalizes the series. It then resolves or creates the parent
 * operation, copies emitter data from the company view and recipient data from the person view,
 * and may take the starting number from company preferences. Finally it saves the operation and
 * then the note through the supplied entity manager. The two count helpers filter items by the
 * note's number, series, model and company, and create and dispose their own entity manager when
 * none is given.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.Servico;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Veltatec.NFe.Url;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Enums.Financeiro;
using Veltatec.NFe.Model;
using Veltatec.NFe.Client;
using PelnoDex.Business.Preferencias.Empresa;
using Veltatec.NFe.Util.Utils;
using Veltatec.Serialization;
using System.IO.Compression;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalPropriaBusiness
    {
        /// <summary>
        /// Each failed rule throws a plain Exception with a message, so the caller sees the first
        /// rule broken. This method's own saves happen only at the end, so any exception thrown
        /// earlier skips them.
        /// </summary>
        public static NotaFiscalPropriaVO IniciarNotaPropria(IEntityManager em, NotaFiscalPropriaArgs args)
        {

            // Required arguments are checked first, and Modelo must be non-null before its Id is
            // read further down.
            if (args.Modelo == null)
                throw new Exception("Modelo não informado corretamente.");
            if (args.Cfop == null)
                throw new Exception("CFOP não informado corretamente.");
            if (StringUtils.IsEmpty(args.Serie))
                throw new Exception("Série não informada corretamente.");
            if (!args.DataEmissao.HasValue)
                throw new Exception("A data de emissão não pode ser vazia.");
            if (!args.DataLancamento.HasValue)
                throw new Exception("A data de lançamento não pode ser vazia.");

            // Only the string ids "55" and "65" pass. The comparison is on the text, so an id such
            // as "055" is rejected.
            if (!(args.Modelo.Id == "55" ||
                args.Modelo.Id == "65"))
            {
                throw new Exception("É possível apenas iniciar Nota Fiscal Própria dos modelos 55 e 65.");
            }

            int serie;
            // A numeric series is rewritten without leading zeros, so "001" becomes "1". Later
            // comparisons with the configured series, and the series query, then use the
            // normalized text. A non-numeric series is kept as typed.
            if (int.TryParse(args.Serie, out serie))
            {
                args.Serie = Convert.ToString(serie);
            }

            // For a model 65 note that does not come from a PDV, and only when the caller asks for
            // the check, the series must equal the NFCe sales series from preferences or the start
            // is refused.
            if (args.IsPdv == false && args.Modelo.Id == "65" && args.IsChecarSeriePDV == true)
            {
                string serieNFCePDVPafFiscal = PreferenciaEmpresaEFDBusiness.GetSerieNFCeVenda(em, args.Empresa, args.UsarPreferenciaBancoDados);

                if (args.Serie != serieNFCePDVPafFiscal)
                {
                    throw new Exception("Não é possível gerar NFCe não originada a partir de um PDV que tenha a série diferente da configurada nas preferências.");
                }
            }

            // When the caller supplies no operation, one is generated for the company and user and
            // given a fixed description. Either way it is saved just before the note.
            OperacaoVO Operacao = args.Operacao;
            if (Operacao == null)
            {
                Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
                Operacao.Descricao = "Nota Fiscal Própria";
            }

            NotaFiscalPropriaVO notaFiscalPropria = new NotaFiscalPropriaVO();

            EmpresaVW empresaVW = new EmpresaVW();
            // Loads the company view with only the listed fields, which are the ones the emitter
            // block below reads.
            empresaVW = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(args.Empresa.Id), em, ExpressionList.New(() => empresaVW.Id, () => empresaVW.PessoaJuridica.Pessoa.ApelidoFantasia, () => empresaVW.PessoaJuridica.Pessoa.NomeRazao, () => empresaVW.PessoaJuridica.Pessoa.CpfCnpj, () => empresaVW.PessoaJuridica.Pessoa.RgIe, () => empresaVW.Endereco.Descricao, () => empresaVW.Endereco.Complemento, () => empresaVW.Endereco.Numero, () => empresaVW.Endereco.Cep, () => empresaVW.Endereco.Bairro.Nome, () => empresaVW.Endereco.Municipio.Id, () => empresaVW.Endereco.Municipio.Nome, () => empresaVW.Endereco.Municipio.Sigla, () => empresaVW.Endereco.Municipio.UF.Sigla, () => empresaVW.Fone.Fone));
            notaFiscalPropria.Empresa = empresaVW;

            notaFiscalPropria.Modelo = args.Modelo;
            notaFiscalPropria.Serie = args.Serie;
            notaFiscalPropria.Numero = args.Numero;
            notaFiscalPropria.Operacao = Operacao;
            notaFiscalPropria.Pedido = args.Pedido;
            notaFiscalPropria.Cfop = args.Cfop;
            notaFiscalPropria.Finalidade = args.Finalidade;
            notaFiscalPropria.PresencaComprador = args.PresencaComprador;
            // This check must run after Modelo, Serie and Numero are set on the new note, because
            // ChaveExists compares existing rows against those three values. An empty key skips
            // the check.
            if (ChaveExists(em, args.Chave, notaFiscalPropria))
            {
                throw new Exception($"Já existe uma nota fiscal com a chave {args.Chave}.");
            }
            notaFiscalPropria.Chave = args.Chave;
            notaFiscalPropria.DataEmissao = ConvertibleUtils.ToDateTime(args.DataEmissao);
            notaFiscalPropria.DataLancamento = ConvertibleUtils.ToDateTime(args.DataLancamento);
            notaFiscalPropria.DataSaida = ConvertibleUtils.ToDateTime(args.DataSaida);
            notaFiscalPropria.HoraSaida = ConvertibleUtils.ToTime(args.HoraSaida);
            notaFiscalPropria.Motivo = string.Empty;
            notaFiscalPropria.Observacao = args.Observacao;
            notaFiscalPropria.IsPDV = args.IsPdv;


            notaFiscalPropria.EmitentePessoa = notaFiscalPropria.Empresa.PessoaJuridica.Pessoa;
            notaFiscalPropria.EmitenteApelidoFantasia = notaFiscalPropria.EmitentePessoa.ApelidoFantasia;
            // The legal name is limited by StrMax to NFE_XML_XNOME_MAX_LENGTH, while the fantasy
            // name is copied unchanged.
            notaFiscalPropria.EmitenteNomeRazao = StringUtils.StrMax(notaFiscalPropria.EmitentePessoa.NomeRazao, NotaFiscalPropriaBusiness.NFE_XML_XNOME_MAX_LENGTH);
            notaFiscalPropria.EmitenteCpfCnpj = notaFiscalPropria.EmitentePessoa.CpfCnpj;
            notaFiscalPropria.EmitenteRgIe = notaFiscalPropria.EmitentePessoa.RgIe;
            // The fiscal regime is read from the EFD preferences and stored as its id formatted as
            // an integer string.
            notaFiscalPropria.EmitenteRegimeFiscal = FormaterUtils.FormatInteger(PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, args.Empresa, args.UsarPreferenciaBancoDados).Id);
            // The address chain is checked from the outside in, so each message names the first
            // missing part. The assignments after these checks dereference Endereco, Bairro and
            // Municipio without further guards.
            if (empresaVW.Endereco == null)
            {
                throw new Exception("O emitente não possui endereço padrão.");
            }
            else if (empresaVW.Endereco.Bairro == null)
            {
                throw new Exception("O emitente não possui bairro no endereço padrão.");
            }
            else if (empresaVW.Endereco.Municipio == null)
            {
                throw new Exception("O emitente não possui município no endereço padrão.");
            }
            notaFiscalPropria.EmitenteBairro = empresaVW.Endereco.Bairro.Nome;
            notaFiscalPropria.EmitenteCep = empresaVW.Endereco.Cep;
            // Street and number are joined as "Descricao, Numero", for example "Rua A, 10",
            // whereas the recipient keeps them in separate fields.
            notaFiscalPropria.EmitenteEndereco = empresaVW.Endereco.Descricao + ", " + empresaVW.Endereco.Numero;
            notaFiscalPropria.EmitenteMunicipioId = empresaVW.Endereco.Municipio.Id;
            notaFiscalPropria.EmitenteMunicipio = empresaVW.Endereco.Municipio.Nome;
            notaFiscalPropria.EmitenteUF = empresaVW.Endereco.Municipio.Sigla;
            // The phone is the only optional emitter part: when Fone is null the telephone stays
            // null.
            notaFiscalPropria.EmitenteTelefone = empresaVW.Fone?.Fone;



            // When no recipient person is given, this whole block is skipped and every recipient
            // field is left unset.
            if (args.DestinatarioPessoa != null)
            {
                PessoaVW destinatarioVW = new PessoaVW();
                // Reloads the person by id with the listed fields, so the note is filled from
                // stored data rather than from the passed object.
                destinatarioVW = EntityUtils.GetEntityByCriteria<PessoaVW>(em, destinatarioVW, ExpressionList.New(() => destinatarioVW.Id, () => destinatarioVW.TipoPessoa, () => destinatarioVW.ApelidoFantasia, () => destinatarioVW.NomeRazao, () => destinatarioVW.CpfCnpj, () => destinatarioVW.RgIe, () => destinatarioVW.IeProdutor, () => destinatarioVW.IndicadorIe, () => destinatarioVW.Fone.Id, () => destinatarioVW.Fone.Fone, () => destinatarioVW.Endereco.Id, () => destinatarioVW.Endereco.Descricao, () => destinatarioVW.Endereco.Numero, () => destinatarioVW.Endereco.Complemento, () => destinatarioVW.Endereco.Cep, () => destinatarioVW.Endereco.Bairro.Nome, () => destinatarioVW.Endereco.Municipio.Id, () => destinatarioVW.Endereco.Municipio.Nome, () => destinatarioVW.Endereco.Municipio.Sigla, () => destinatarioVW.Endereco.Municipio.UF.Sigla, () => destinatarioVW.Email.Id, () => destinatarioVW.Email.Email), DetachedCriteria.New(() => destinatarioVW.Id == args.DestinatarioPessoa.Id));

                // Only model 55 demands a full recipient address. For model 65 missing parts are
                // tolerated, and the null checks further down leave the matching fields empty.
                if (notaFiscalPropria.Modelo.Id == "55")
                {
                    if (destinatarioVW.Endereco == null)
                    {
                        throw new Exception("O destinatário não possui endereço padrão.");
                    }
                    else if (destinatarioVW.Endereco.Bairro == null)
                    {
                        throw new Exception("O destinatário não possui bairro no endereço padrão.");
                    }
                    else if (destinatarioVW.Endereco.Municipio == null)
                    {
                        throw new Exception("O destinatário não possui município no endereço padrão.");
                    }
                }

                notaFiscalPropria.DestinatarioPessoa = destinatarioVW;
                notaFiscalPropria.DestinatarioApelidoFantasia = notaFiscalPropria.DestinatarioPessoa.ApelidoFantasia;
                notaFiscalPropria.DestinatarioNomeRazao = StringUtils.StrMax(notaFiscalPropria.DestinatarioPessoa.NomeRazao, NotaFiscalPropriaBusiness.NFE_XML_XNOME_MAX_LENGTH);
                notaFiscalPropria.DestinatarioCpfCnpj = notaFiscalPropria.DestinatarioPessoa.CpfCnpj;
                // For TipoPessoa "F", IeProdutor goes into DestinatarioRgIe; every other type uses
                // RgIe.
                if (notaFiscalPropria.DestinatarioPessoa.TipoPessoa == "F")
                {
                    notaFiscalPropria.DestinatarioRgIe = notaFiscalPropria.DestinatarioPessoa.IeProdutor;
                }
                else
                {
                    notaFiscalPropria.DestinatarioRgIe = notaFiscalPropria.DestinatarioPessoa.RgIe;
                }
                if (destinatarioVW.Endereco != null)
                {
                    if (destinatarioVW.Endereco.Bairro != null)
                    {
                        notaFiscalPropria.DestinatarioBairro = destinatarioVW.Endereco.Bairro.Nome;
                    }
                    notaFiscalPropria.DestinatarioCep = destinatarioVW.Endereco.Cep;
                    notaFiscalPropria.DestinatarioEndereco = destinatarioVW.Endereco.Descricao;
                    notaFiscalPropria.DestinatarioNumero = destinatarioVW.Endereco.Numero;
                    notaFiscalPropria.DestinatarioComplemento = destinatarioVW.Endereco.Complemento;
                    if (destinatarioVW.Endereco.Municipio != null)
                    {
                        notaFiscalPropria.DestinatarioMunicipioId = destinatarioVW.Endereco.Municipio.Id;
                        notaFiscalPropria.DestinatarioMunicipio = destinatarioVW.Endereco.Municipio.Nome;
                        notaFiscalPropria.DestinatarioUF = destinatarioVW.Endereco.Municipio.Sigla;
                    }
                }
                if (destinatarioVW.Fone != null)
                {
                    notaFiscalPropria.DestinatarioTelefone = destinatarioVW.Fone.Fone;
                }
                if (destinatarioVW.Email != null)
                {
                    notaFiscalPropria.DestinatarioEmail = destinatarioVW.Email.Email;
                }

            }

            // Every new note starts with freight mode SemFrete.
            notaFiscalPropria.TransportadoraModalidadeFrete = ModalidadeFreteEnum.SemFrete;

            NotaFiscalPropriaVO notaFiscalPropria2 = new NotaFiscalPropriaVO();
            // Fetches at most one row (offset 0, count 1) for this company, model and series. The
            // ordering is descending and ends with Numero, so that row holds the highest number
            // already stored.
            QueryCommand query = em.Query(notaFiscalPropria2, ExpressionList.New(() => notaFiscalPropria2.Numero), DetachedCriteria.New(() => notaFiscalPropria2.Empresa.Id == args.Empresa.Id, () => notaFiscalPropria2.Modelo.Id == args.Modelo.Id, () => notaFiscalPropria2.Serie == args.Serie), OrderBy.NewArray(OrderByDesc.New(() => notaFiscalPropria2.Empresa.Id), OrderByDesc.New(() => notaFiscalPropria2.Modelo.Id), OrderByDesc.New(() => notaFiscalPropria2.Serie), OrderByDesc.New(() => notaFiscalPropria2.Numero)), 0, 1);
            IList<NotaFiscalPropriaVO> resultSearch = query.ToList<NotaFiscalPropriaVO>();
            // Stays null when the series has no stored notes yet.
            double? ultimoNumeroNotaFiscal = null;
            if (resultSearch.Count > 0)
            {
                ultimoNumeroNotaFiscal = resultSearch.First<NotaFiscalPropriaVO>().Numero;
            }

            // The configured sales series depends on the model: the NFCe series for 65, otherwise
            // the NFe series, which here can only mean 55.
            string serieVenda = null;
            if (args.Modelo.Id == "65")
            {
                serieVenda = PreferenciaEmpresaEFDBusiness.GetSerieNFCeVenda(em, args.Empresa, args.UsarPreferenciaBancoDados);
            }
            else
            {
                serieVenda = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, args.Empresa, args.UsarPreferenciaBancoDados);
            }

            // The configured initial number is considered only when the caller left Numero empty
            // and the series equals the configured sales series.
            if (args.Numero == null && args.Serie == serieVenda)
            {
                double? numeroNotaFiscalConfigurado = null;
                if (args.Modelo.Id == "65")
                {
                    numeroNotaFiscalConfigurado = PreferenciaEmpresaEFDBusiness.GetNumeroInicialNFCe(em, args.Empresa, args.UsarPreferenciaBancoDados);
                }
                else
                {
                    numeroNotaFiscalConfigurado = PreferenciaEmpresaEFDBusiness.GetNumeroInicialNFe(em, args.Empresa, args.UsarPreferenciaBancoDados);
                }
                // The configured number wins only when it is above the last stored number. With
                // configured 100 and last 57, Numero becomes 100. With last 150, numeroInicial is
                // null and Numero stays null.
                double? numeroInicial = (ConvertibleUtils.ToDouble(numeroNotaFiscalConfigurado) > ConvertibleUtils.ToDouble(ultimoNumeroNotaFiscal)) ? numeroNotaFiscalConfigurado : null;
                // When no initial number is configured, Numero keeps the value set from the
                // arguments, which is null on this path.
                if (numeroNotaFiscalConfigurado != null)
                {
                    notaFiscalPropria.Numero = numeroInicial;
                }

            }


            notaFiscalPropria.IsNaoContabilizaEstoque = args.IsNotaFiscalPropriaNaoContabilizaEstoquePorPadrao;

            // The operation is saved before the note that references it.
            em.Save(notaFiscalPropria.Operacao);
            em.Save(notaFiscalPropria);

            return notaFiscalPropria;
        }

        /// <summary>
        /// Reports whether the key is already used by a different note. An empty key never counts
        /// as a conflict.
        /// </summary>
        public static bool ChaveExists(IEntityManager em, string chave, NotaFiscalPropriaVO notaFiscalPropria)
        {
            if (StringUtils.IsEmpty(chave))
            {
                return false;
            }

            var source = new NotaFiscalPropriaVO();
            // As built, a row must match the key and differ from the given note in model, series
            // or number. A row with the same model, series and number is therefore not reported as
            // a duplicate. Company id takes no part in this comparison.
            var query = em.Query(source, ExpressionList.New(() => source.Numero), DetachedCriteria.NewAnd(() => source.Chave == chave).Or(() => source.Modelo.Id != notaFiscalPropria.Modelo.Id, () => source.Serie != notaFiscalPropria.Serie, () => source.Numero != notaFiscalPropria.Numero));
            // Any matching row at all makes the result true.
            return em.Count(query) > 0;
        }

        /// <summary>
        /// Counts the item rows of the note, matched on its number, series, model id and company
        /// id. COALESCE turns an empty result into 0, so a note without items returns 0.
        /// </summary>
        public static int GetProdutosCount(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // When no entity manager is passed, a new one is created for the Elretec entity
            // context.
            if (em == null)
            {
                // The method recurses once with the new manager, which is disposed when the using
                // block ends.
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                    return GetProdutosCount(notaFiscalPropria, ownEm);
            }
            var notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();

            var query = DBQuery.Select().Field(DBFunction.Coalesce(
                DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => notaFiscalPropriaItem.Id)),
                DBConst.Int32(0))).From(notaFiscalPropriaItem)
                .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            // The query is rendered to SQL for the manager's database builder and run as a scalar.
            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            return DataUtils.ExecuteScalar<int>(em, sql);
        }

        /// <summary>
        /// Uses the same filter as GetProdutosCount but sums Quantidade instead of counting rows.
        /// Two items with quantities 2 and 3.5 give 5.5 here and 2 there, and a note with no items
        /// gives 0.
        /// </summary>
        public static decimal GetItensCount(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // Without a manager, one is created, used for a single recursive call and then
            // disposed.
            if (em == null)
            {
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                    return GetItensCount(notaFiscalPropria, ownEm);
            }
            var notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();

            var query = DBQuery.Select().Field(DBFunction.Coalesce(
                DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalPropriaItem.Quantidade)),
                DBConst.Decimal(0m))).From(notaFiscalPropriaItem)
                .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            // The sum is returned as decimal, so fractional quantities are kept.
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }
    }
}
