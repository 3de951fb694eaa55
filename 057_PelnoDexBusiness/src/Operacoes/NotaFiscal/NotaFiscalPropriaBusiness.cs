/*
 * Holds the shared pieces for issuing the business's own invoices: path and length constants, a
 * reusable list of property-path expressions covering an own invoice, and a transactional entry
 * point for starting one. The expression list reaches from the invoice into its operation,
 * company, recipient, issuer, carrier, CFOP, tax regime, tax totals, dates and XML payloads, so
 * callers get one fixed set of paths. The entry point opens its own entity manager and
 * transaction, runs the overload that takes an entity manager, and then commits, or rolls back and
 * rethrows. Because the class is partial, these members share scope with its other declarations.
 */
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Collections;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.CalreLia.Model;
using Veltatec.NFe.Model;
using Veltatec.NFe.Url;
using Veltatec.NFe.Util;
using Veltatec.Serialization;
using PelnoDex.Core.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalPropriaBusiness
    {
        /// <summary>
        /// Folder fragment for the XML files, with a leading backslash, so it is appended to a base
        /// directory rather than used on its own.
        /// </summary>
        public const string PATH_NFE_XML = @"\NFeXML";
        /// <summary>
        /// A bare file name with no folder, so the caller chooses the directory it is looked up in.
        /// </summary>
        public const string PATH_DANFE_LOGO = "LogoDanfe.png";
        /// <summary>
        /// Limit of 60 characters, named for the xNome element of the NF-e XML.
        /// </summary>
        public const int NFE_XML_XNOME_MAX_LENGTH = 60;

        /// <summary>
        /// The getter builds a new list on every read, so callers never share or mutate one
        /// instance.
        /// </summary>
        public static ICollection<System.Linq.Expressions.Expression<System.Func<object>>> NotaFiscalPropriaExpressionList
        {
            get
            {
                // A throwaway instance that the lambdas capture. Inside expression trees, chains
                // such as Operacao.Empresa.Id are recorded as member-access nodes, so building the
                // list never runs them and never fails on null navigation properties.
                NotaFiscalPropriaVO notaFiscalPropria = new NotaFiscalPropriaVO();

                // Each lambda becomes an Expression of Func of object. Value-typed members such as
                // Serie or dates therefore carry a Convert node wrapped around the member access.
                // Anyone reading the paths must unwrap that node to reach the property. The list
                // also keeps the order written here.
                return ExpressionList.New(
                    () => notaFiscalPropria.Operacao.Id,
                    () => notaFiscalPropria.Operacao.Empresa.Id,
                    () => notaFiscalPropria.Empresa.Id,
                    () => notaFiscalPropria.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                    () => notaFiscalPropria.Modelo.Id,
                    () => notaFiscalPropria.Modelo.Descricao,
                    () => notaFiscalPropria.Serie,
                    () => notaFiscalPropria.Numero,
                    () => notaFiscalPropria.Estado,
                    () => notaFiscalPropria.Chave,
                    () => notaFiscalPropria.ChaveReferenciada,
                    () => notaFiscalPropria.IsDuplicidadeNFe,
                    () => notaFiscalPropria.Pedido,
                    () => notaFiscalPropria.NumeroProtocolo,
                    () => notaFiscalPropria.NumeroRecibo,
                    () => notaFiscalPropria.NumeroProtocoloCancelamento,
                    () => notaFiscalPropria.NumeroProtocoloInutilizacao,
                    () => notaFiscalPropria.DestinatarioPessoa.Id,
                    () => notaFiscalPropria.DestinatarioPessoa.NomeRazao,
                    () => notaFiscalPropria.DestinatarioPessoa.IndicadorIe,
                    () => notaFiscalPropria.DestinatarioCpfCnpj,
                    () => notaFiscalPropria.DestinatarioNomeRazao,
                    () => notaFiscalPropria.DestinatarioRgIe,
                    () => notaFiscalPropria.DestinatarioEmail,
                    () => notaFiscalPropria.DestinatarioEndereco,
                    () => notaFiscalPropria.DestinatarioMunicipioId,
                    () => notaFiscalPropria.DestinatarioMunicipio,
                    () => notaFiscalPropria.DestinatarioUF,
                    () => notaFiscalPropria.DestinatarioCep,
                    () => notaFiscalPropria.DestinatarioBairro,
                    () => notaFiscalPropria.DestinatarioTelefone,
                    () => notaFiscalPropria.DestinatarioPais,
                    () => notaFiscalPropria.DestinatarioSuframa,
                    () => notaFiscalPropria.EmitentePessoa.Id,
                    () => notaFiscalPropria.EmitentePessoa.NomeRazao,
                    () => notaFiscalPropria.EmitenteNomeRazao,
                    () => notaFiscalPropria.EmitenteApelidoFantasia,
                    () => notaFiscalPropria.EmitenteRgIe,
                    () => notaFiscalPropria.EmitenteBairro,
                    () => notaFiscalPropria.EmitenteEndereco,
                    () => notaFiscalPropria.EmitenteTelefone,
                    () => notaFiscalPropria.EmitenteUF,
                    () => notaFiscalPropria.EmitenteMunicipio,
                    () => notaFiscalPropria.EmitenteMunicipioId,
                    () => notaFiscalPropria.EmitenteCep,
                    () => notaFiscalPropria.EmitenteCNAE,
                    () => notaFiscalPropria.EmitenteCpfCnpj,
                    () => notaFiscalPropria.EmitenteRegimeFiscal,
                    () => notaFiscalPropria.EmitentePais,
                    () => notaFiscalPropria.EmitenteInscricaoMunicipal,
                    () => notaFiscalPropria.EmitenteInscricaoEstaduaSubstitutoTributario,
                    () => notaFiscalPropria.TransportadoraPessoa.Pessoa.Id,
                    () => notaFiscalPropria.TransportadoraPessoa.Pessoa.NomeRazao,
                    () => notaFiscalPropria.TransportadoraPessoa.Pessoa.ApelidoFantasia,
                    () => notaFiscalPropria.TransportadoraPessoa.Pessoa.CpfCnpj,
                    () => notaFiscalPropria.TransportadoraPessoa.Pessoa.RgIe,
                    () => notaFiscalPropria.TransportadoraEspecie,
                    () => notaFiscalPropria.TransportadoraMarcaVolumes,
                    () => notaFiscalPropria.TransportadoraModalidadeFrete,
                    () => notaFiscalPropria.TransportadoraNumeracao,
                    () => notaFiscalPropria.TransportadoraPesoLiquido,
                    () => notaFiscalPropria.TransportadoraPesoBruto,
                    () => notaFiscalPropria.TransportadoraQuantidade,
                    () => notaFiscalPropria.Cfop.Id,
                    () => notaFiscalPropria.Cfop.Descricao,
                    () => notaFiscalPropria.Cfop.IsEntrada,
                    () => notaFiscalPropria.Cfop.IsDevolucao,
                    () => notaFiscalPropria.Cfop.IsExterior,
                    () => notaFiscalPropria.RegimeFiscal.Id,
                    () => notaFiscalPropria.RegimeFiscal.Descricao,
                    () => notaFiscalPropria.BaseCalculoIcmsValor,
                    () => notaFiscalPropria.IcmsValor,
                    () => notaFiscalPropria.BaseCalculoIcmsStValor,
                    () => notaFiscalPropria.IcmsStValor,
                    () => notaFiscalPropria.BaseCalculoPisValor,
                    () => notaFiscalPropria.PisValor,
                    () => notaFiscalPropria.BaseCalculoCofinsValor,
                    () => notaFiscalPropria.CofinsValor,
                    () => notaFiscalPropria.BaseCalculoIpiValor,
                    () => notaFiscalPropria.IpiValor,
                    () => notaFiscalPropria.TotalProdutosValor,
                    () => notaFiscalPropria.DescontoValor,
                    () => notaFiscalPropria.FreteValor,
                    () => notaFiscalPropria.OutrasDespesasValor,
                    () => notaFiscalPropria.SeguroValor,
                    () => notaFiscalPropria.FcpValor,
                    () => notaFiscalPropria.FcpStValor,
                    () => notaFiscalPropria.TotalNotaValor,
                    () => notaFiscalPropria.Observacao,
                    () => notaFiscalPropria.NumeroCOO,
                    () => notaFiscalPropria.Motivo,
                    () => notaFiscalPropria.DataSaida,
                    () => notaFiscalPropria.HoraSaida,
                    () => notaFiscalPropria.DataEmissao,
                    () => notaFiscalPropria.DataLancamento,
                    () => notaFiscalPropria.IsNaoContabilizaEstoque,
                    () => notaFiscalPropria.Finalidade,
                    () => notaFiscalPropria.PresencaComprador,
                    () => notaFiscalPropria.Xml,
                    () => notaFiscalPropria.XmlProcesso);
            }
        }

        /// <summary>
        /// Convenience overload for callers that have no unit of work. It owns the entity manager
        /// and transaction for exactly one call to the overload that takes an entity manager.
        /// </summary>
        public static NotaFiscalPropriaVO IniciarNotaPropria(NotaFiscalPropriaArgs args)
        {
            NotaFiscalPropriaVO vo;

            // Disposal by the using block runs after the commit or rollback below, so the manager
            // stays open while the transaction is settled.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                try
                {
                    // Everything done by the inner call runs inside this transaction, so either
                    // all of its changes persist or none do.
                    em.BeginTransaction();

                    vo = IniciarNotaPropria(em, args);

                    // Commit sits inside the try, so a failing commit also leads to a rollback
                    // attempt.
                    em.CommitTransaction();
                }
                catch
                {
                    // Any exception from the inner call or the commit undoes the whole unit of
                    // work before it reaches the caller.
                    em.RollbackTransaction();

                    // A bare throw keeps the original exception and stack trace. Because this path
                    // always leaves the method, vo is definitely assigned wherever it is returned.
                    throw;
                }
            }

            // Returned only after a successful commit. Callers never receive an invoice whose
            // creation was rolled back.
            return vo;
        }
    }
}
