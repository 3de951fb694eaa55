/*
 * Builds and caches the member-path expression trees that name the fields read for a supplier
 * invoice header and for its items. It also cancels the supplier-side return record linked to an
 * own invoice. Each of the three static properties builds its expressions once, on first read,
 * around a fresh value object, keeps them in a static field of the class, and hands back that same
 * instance on every later read. CancelarOperacaoDevolucao acts only when the own invoice's CFOP is
 * flagged as a return. It looks up the NotaFiscalFornecedorDevolucaoVO whose NotaPropriaPrimaryKey
 * equals the own invoice's key and, if one is found, marks it cancelled with a time and a user,
 * saving just those three members.
 */
#region .Net Framework
using System;
using System.Collections.Generic;
#endregion
#region Veltatec
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
#endregion
#region PelnoDex
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
#endregion

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    // *************************************************************************
    // Classe de negócio responsável pela regra de negócio de NotaFiscalFornecedor.
    // *************************************************************************
    public static partial class NotaFiscalFornecedorBusiness
    {
        /// <summary>
        /// Expressão com todos os campos de NotaFiscalFornecedor (cabeçalho).
        /// </summary>
        public static ICollection<System.Linq.Expressions.Expression<Func<object>>> NotaFiscalFornecedorExpressionList
        {
            // Lazily builds the header field list on first access and returns the cached
            // collection afterwards.
            get
            {
                // The list is built only while the static field is still null. After the first
                // read, every caller gets the same shared instance, so any change made through the
                // returned collection is seen by every later caller.
                if (notaFiscalFornecedorExpressionList == null)
                {
                    // The fresh value object is only the root that the lambdas capture. Building
                    // an expression tree records a member chain such as
                    // Empresa.PessoaJuridica.Pessoa.CpfCnpj as nested member accesses without
                    // reading any property, so the empty navigation properties of this object are
                    // never evaluated here.
                    NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                    // Each entry is a separate lambda, so each header field path, including paths
                    // several navigations deep such as TransportadoraPessoa.Pessoa.RgIe, becomes
                    // its own expression. The entries are handed to ExpressionList.New in the
                    // order written, and adding a field means adding one more lambda on the same
                    // root variable.
                    notaFiscalFornecedorExpressionList = ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] 
                    {
                        () => notaFiscalFornecedor.Operacao.Id,
                        () => notaFiscalFornecedor.Operacao.Empresa.Id,
                        () => notaFiscalFornecedor.Empresa.Id,
                        () => notaFiscalFornecedor.Empresa.PessoaJuridica.Pessoa.Id,
                        () => notaFiscalFornecedor.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                        () => notaFiscalFornecedor.Empresa.PessoaJuridica.Pessoa.CpfCnpj,
                        () => notaFiscalFornecedor.Empresa.PessoaJuridica.Pessoa.RgIe,
                        () => notaFiscalFornecedor.Empresa.PessoaJuridica.Pessoa.TipoPessoa,
                        () => notaFiscalFornecedor.Pessoa.Id,
                        () => notaFiscalFornecedor.Pessoa.NomeRazao,
                        () => notaFiscalFornecedor.Pessoa.CpfCnpj,
                        () => notaFiscalFornecedor.Modelo.Id,
                        () => notaFiscalFornecedor.Modelo.Descricao,
                        () => notaFiscalFornecedor.Serie,
                        () => notaFiscalFornecedor.Numero,
                        () => notaFiscalFornecedor.Estado,
                        () => notaFiscalFornecedor.Chave,
                        () => notaFiscalFornecedor.NumeroProtocolo,
                        () => notaFiscalFornecedor.NumeroRecibo,
                        () => notaFiscalFornecedor.NumeroProtocoloCancelamento,
                        () => notaFiscalFornecedor.DestinatarioPessoa.Id,
                        () => notaFiscalFornecedor.DestinatarioPessoa.NomeRazao,
                        () => notaFiscalFornecedor.DestinatarioCpfCnpj,
                        () => notaFiscalFornecedor.DestinatarioNomeRazao,
                        () => notaFiscalFornecedor.DestinatarioRgIe,
                        () => notaFiscalFornecedor.DestinatarioEmail,
                        () => notaFiscalFornecedor.DestinatarioEndereco,
                        () => notaFiscalFornecedor.DestinatarioMunicipio,
                        () => notaFiscalFornecedor.DestinatarioUF,
                        () => notaFiscalFornecedor.DestinatarioCep,
                        () => notaFiscalFornecedor.DestinatarioBairro,
                        () => notaFiscalFornecedor.DestinatarioTelefone,
                        () => notaFiscalFornecedor.DestinatarioPais,
                        () => notaFiscalFornecedor.DestinatarioSuframa,
                        () => notaFiscalFornecedor.EmitentePessoa.Id,
                        () => notaFiscalFornecedor.EmitentePessoa.NomeRazao,
                        () => notaFiscalFornecedor.EmitenteNomeRazao,
                        () => notaFiscalFornecedor.EmitenteApelidoFantasia,
                        () => notaFiscalFornecedor.EmitenteRgIe,
                        () => notaFiscalFornecedor.EmitenteBairro,
                        () => notaFiscalFornecedor.EmitenteEndereco,
                        () => notaFiscalFornecedor.EmitenteTelefone,
                        () => notaFiscalFornecedor.EmitenteUF,
                        () => notaFiscalFornecedor.EmitenteMunicipio,
                        () => notaFiscalFornecedor.EmitenteCep,
                        () => notaFiscalFornecedor.EmitenteCNAE,
                        () => notaFiscalFornecedor.EmitenteCpfCnpj,
                        () => notaFiscalFornecedor.EmitenteRegimeFiscal,
                        () => notaFiscalFornecedor.EmitentePais,
                        () => notaFiscalFornecedor.EmitenteInscricaoMunicipal,
                        () => notaFiscalFornecedor.EmitenteInscricaoEstaduaSubstitutoTributario,
                        () => notaFiscalFornecedor.TransportadoraPessoa.Pessoa.Id,
                        () => notaFiscalFornecedor.TransportadoraPessoa.Pessoa.NomeRazao,
                        () => notaFiscalFornecedor.TransportadoraPessoa.Pessoa.ApelidoFantasia,
                        () => notaFiscalFornecedor.TransportadoraPessoa.Pessoa.CpfCnpj,
                        () => notaFiscalFornecedor.TransportadoraPessoa.Pessoa.RgIe,                        
                        () => notaFiscalFornecedor.TransportadoraEspecie,
                        () => notaFiscalFornecedor.TransportadoraMarcaVolumes,
                        () => notaFiscalFornecedor.TransportadoraModalidadeFrete,
                        () => notaFiscalFornecedor.TransportadoraNumeracao,
                        () => notaFiscalFornecedor.TransportadoraPesoLiquido,
                        () => notaFiscalFornecedor.TransportadoraPesoBruto,
                        () => notaFiscalFornecedor.TransportadoraQuantidade,
                        () => notaFiscalFornecedor.Cfop.Id,
                        () => notaFiscalFornecedor.Cfop.Descricao,
                        () => notaFiscalFornecedor.Cfop.IsEntrada,
                        () => notaFiscalFornecedor.Cfop.IsDevolucao,
                        () => notaFiscalFornecedor.BaseCalculoIcmsValor,
                        () => notaFiscalFornecedor.IcmsValor,
                        () => notaFiscalFornecedor.IcmsDesoneradoValor,
                        () => notaFiscalFornecedor.BaseCalculoIcmsStValor,
                        () => notaFiscalFornecedor.IcmsStValor,
                        () => notaFiscalFornecedor.FcpStValor,
                        () => notaFiscalFornecedor.PisValor,
                        () => notaFiscalFornecedor.CofinsValor,
                        () => notaFiscalFornecedor.IpiValor,
                        () => notaFiscalFornecedor.TotalProdutosValor,
                        () => notaFiscalFornecedor.DescontoValor,
                        () => notaFiscalFornecedor.FreteValor,
                        () => notaFiscalFornecedor.OutrasDespesasValor,
                        () => notaFiscalFornecedor.SeguroValor,
                        () => notaFiscalFornecedor.TotalNotaValor,
                        () => notaFiscalFornecedor.Observacao,
                        () => notaFiscalFornecedor.IsNaoContabilizaEstoque,
                        () => notaFiscalFornecedor.DataSaida,
                        () => notaFiscalFornecedor.HoraSaida,
                        () => notaFiscalFornecedor.DataEmissao,
                        () => notaFiscalFornecedor.DataLancamento,
                        () => notaFiscalFornecedor.Xml,
                        () => notaFiscalFornecedor.XmlProcesso,
                        () => notaFiscalFornecedor.FreteFaturamentoValor,
                        () => notaFiscalFornecedor.ImpostosFaturamentoValor,
                        () => notaFiscalFornecedor.OutrosFaturamentoValor,
                        () => notaFiscalFornecedor.FreteFaturamentoPercentual,
                        () => notaFiscalFornecedor.ImpostosFaturamentoPercentual,
                        () => notaFiscalFornecedor.OutrosFaturamentoPercentual
                    });
                }
                // Returns the cached collection: the one just built, or the one stored by an
                // earlier read.
                return notaFiscalFornecedorExpressionList;
            }
        }
        /// <summary>
        /// Expressão com todos os campos de NotaFiscalFornecedorItem.
        /// </summary>
        public static ICollection<System.Linq.Expressions.Expression<Func<object>>> NotaFiscalFornecedorItemExpressionList
        {
            // Lazily builds the item field list on first access, following the same pattern as the
            // header list but rooted at an item value object.
            get
            {
                // Same build-once rule as the header list: the array is built only while the
                // static field is null, and later reads share the stored instance.
                if (notaFiscalFornecedorItemExpressionList == null)
                {
                    // This item instance only gives the lambdas a root to capture. None of its
                    // members, such as ProdutoEmbalagem or CstIcms, are read when the trees are
                    // created.
                    NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                    // Each item field path is a separate lambda. These paths match, in the same
                    // order, the elements of the single expression built by
                    // NotaFiscalFornecedorItemExpression, so a field added here would have to be
                    // added there too to keep both forms in step.
                    notaFiscalFornecedorItemExpressionList = ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[]
                    {
                        () => notaFiscalFornecedorItem.Id,
                        () => notaFiscalFornecedorItem.nItem,
                        () => notaFiscalFornecedorItem.ProdutoEmbalagem.Id,
                        () => notaFiscalFornecedorItem.ProdutoEmbalagem.Descricao,
                        () => notaFiscalFornecedorItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                        () => notaFiscalFornecedorItem.ProdutoEmbalagem.IsControlaDataVencimento,
                        () => notaFiscalFornecedorItem.Cfop.Id,
                        () => notaFiscalFornecedorItem.Cfop.Descricao,
                        () => notaFiscalFornecedorItem.Ncm,
                        () => notaFiscalFornecedorItem.Unidade,
                        () => notaFiscalFornecedorItem.Quantidade,
                        () => notaFiscalFornecedorItem.ValorUnitarioBruto,
                        () => notaFiscalFornecedorItem.DescontoValor,
                        () => notaFiscalFornecedorItem.ValorTotalLiquido,
                        () => notaFiscalFornecedorItem.ValorTotalBruto,
                        () => notaFiscalFornecedorItem.FreteValor,
                        () => notaFiscalFornecedorItem.OutrasDespesas,
                        () => notaFiscalFornecedorItem.ValorUnitarioLiquido,
                        () => notaFiscalFornecedorItem.CstIcms.Id,
                        () => notaFiscalFornecedorItem.CstIcms.Descricao,
                        () => notaFiscalFornecedorItem.CstIpi.Id,
                        () => notaFiscalFornecedorItem.CstIpi.Descricao,
                        () => notaFiscalFornecedorItem.CstPis.Id,
                        () => notaFiscalFornecedorItem.CstPis.Descricao,
                        () => notaFiscalFornecedorItem.CstCofins.Id,
                        () => notaFiscalFornecedorItem.CstCofins.Descricao,
                        () => notaFiscalFornecedorItem.BaseCalculoCofins,
                        () => notaFiscalFornecedorItem.BaseCalculoIcms,
                        () => notaFiscalFornecedorItem.BaseCalculoIcmsSt,
                        () => notaFiscalFornecedorItem.BaseCalculoIpi,
                        () => notaFiscalFornecedorItem.BaseCalculoPis,
                        () => notaFiscalFornecedorItem.IcmsValor,
                        () => notaFiscalFornecedorItem.IcmsPercentual,
                        () => notaFiscalFornecedorItem.ReducaoIcmsPercentual,
                        () => notaFiscalFornecedorItem.IcmsDesoneradoValor,
                        () => notaFiscalFornecedorItem.IcmsStCreditoValor,
                        () => notaFiscalFornecedorItem.IcmsStCreditoPercentual,
                        () => notaFiscalFornecedorItem.IcmsStValor,
                        () => notaFiscalFornecedorItem.IcmsStPercentual,                        
                        () => notaFiscalFornecedorItem.MvaPercentual,
                        () => notaFiscalFornecedorItem.PautaValor,
                        () => notaFiscalFornecedorItem.ReducaoIcmsStPercentual,
                        () => notaFiscalFornecedorItem.FcpStValor,
                        () => notaFiscalFornecedorItem.FcpStPercentual,
                        () => notaFiscalFornecedorItem.FcpValor,
                        () => notaFiscalFornecedorItem.FcpPercentual,
                        () => notaFiscalFornecedorItem.IpiValor,
                        () => notaFiscalFornecedorItem.IpiPercentual,
                        () => notaFiscalFornecedorItem.PisValor,
                        () => notaFiscalFornecedorItem.PisPercentual,
                        () => notaFiscalFornecedorItem.CofinsValor,
                        () => notaFiscalFornecedorItem.CofinsPercentual,
                        () => notaFiscalFornecedorItem.ContaContabil.Id,
                        () => notaFiscalFornecedorItem.RegraTributaria.Id,
                        () => notaFiscalFornecedorItem.DataVencimento
                    });
                }
                // Returns the stored item field list.
                return notaFiscalFornecedorItemExpressionList;
            }
        }

        /// <summary>
        /// Expressão com alguns campos de NotaFiscalFornecedorItem.
        /// </summary>
        public static System.Linq.Expressions.Expression<Func<object>> NotaFiscalFornecedorItemExpression
        {
            // Lazily builds one expression whose body lists the item fields, instead of a
            // collection of separate lambdas, and caches it.
            get
            {
                // The expression is built only while the static field is null, so every later read
                // returns the same expression object.
                if (notaFiscalFornecedorItemExpression == null)
                {
                    // A fresh item value object that the single lambda below captures as the root
                    // of every member access in its array.
                    NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                    // Because the target type is Expression<Func<object>>, this lambda becomes an
                    // expression tree. Its body is a call node to ExpressionList.Fields whose
                    // array argument holds each member access, and the Fields call is not run when
                    // the getter returns. Consumers can read the field paths from the array
                    // elements of that call.
                    notaFiscalFornecedorItemExpression = () => ExpressionList.Fields(new Object[]
                    {    
                        notaFiscalFornecedorItem.Id,
                        notaFiscalFornecedorItem.nItem,
                        notaFiscalFornecedorItem.ProdutoEmbalagem.Id,
                        notaFiscalFornecedorItem.ProdutoEmbalagem.Descricao,
                        notaFiscalFornecedorItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                        notaFiscalFornecedorItem.ProdutoEmbalagem.IsControlaDataVencimento,
                        notaFiscalFornecedorItem.Cfop.Id,
                        notaFiscalFornecedorItem.Cfop.Descricao,
                        notaFiscalFornecedorItem.Ncm,
                        notaFiscalFornecedorItem.Unidade,
                        notaFiscalFornecedorItem.Quantidade,
                        notaFiscalFornecedorItem.ValorUnitarioBruto,
                        notaFiscalFornecedorItem.DescontoValor,
                        notaFiscalFornecedorItem.ValorTotalLiquido,
                        notaFiscalFornecedorItem.ValorTotalBruto,
                        notaFiscalFornecedorItem.FreteValor,
                        notaFiscalFornecedorItem.OutrasDespesas,
                        notaFiscalFornecedorItem.ValorUnitarioLiquido,
                        notaFiscalFornecedorItem.CstIcms.Id,
                        notaFiscalFornecedorItem.CstIcms.Descricao,
                        notaFiscalFornecedorItem.CstIpi.Id,
                        notaFiscalFornecedorItem.CstIpi.Descricao,
                        notaFiscalFornecedorItem.CstPis.Id,
                        notaFiscalFornecedorItem.CstPis.Descricao,
                        notaFiscalFornecedorItem.CstCofins.Id,
                        notaFiscalFornecedorItem.CstCofins.Descricao,
                        notaFiscalFornecedorItem.BaseCalculoCofins,
                        notaFiscalFornecedorItem.BaseCalculoIcms,
                        notaFiscalFornecedorItem.BaseCalculoIcmsSt,
                        notaFiscalFornecedorItem.BaseCalculoIpi,
                        notaFiscalFornecedorItem.BaseCalculoPis,
                        notaFiscalFornecedorItem.IcmsValor,
                        notaFiscalFornecedorItem.IcmsPercentual,
                        notaFiscalFornecedorItem.ReducaoIcmsPercentual,
                        notaFiscalFornecedorItem.IcmsDesoneradoValor,
                        notaFiscalFornecedorItem.IcmsStCreditoValor,
                        notaFiscalFornecedorItem.IcmsStCreditoPercentual,
                        notaFiscalFornecedorItem.IcmsStValor,
                        notaFiscalFornecedorItem.IcmsStPercentual,                        
                        notaFiscalFornecedorItem.MvaPercentual,
                        notaFiscalFornecedorItem.PautaValor,
                        notaFiscalFornecedorItem.ReducaoIcmsStPercentual,
                        notaFiscalFornecedorItem.FcpStValor,
                        notaFiscalFornecedorItem.FcpStPercentual,
                        notaFiscalFornecedorItem.FcpValor,
                        notaFiscalFornecedorItem.FcpPercentual,
                        notaFiscalFornecedorItem.IpiValor,
                        notaFiscalFornecedorItem.IpiPercentual,
                        notaFiscalFornecedorItem.PisValor,
                        notaFiscalFornecedorItem.PisPercentual,
                        notaFiscalFornecedorItem.CofinsValor,
                        notaFiscalFornecedorItem.CofinsPercentual,
                        notaFiscalFornecedorItem.ContaContabil.Id,
                        notaFiscalFornecedorItem.RegraTributaria.Id,
                        notaFiscalFornecedorItem.DataVencimento
                    });
                }
                // Returns the cached single expression, built on this read or an earlier one.
                return notaFiscalFornecedorItemExpression;
            }
        }

        /// <summary>
        /// Implementando a regra de negócio que desfaz (estorna) da NotaFiscalPropria para (NotaFiscalFornecedor) Devolução.
        /// </summary>
        /// <param name="em">Dao que fará a persistência do objeto</param>
        /// <param name="notaFiscalPropria">NotaFiscalPropria</param>        
        /// <param name="usuario">Usuário</param>      
        public static void CancelarOperacaoDevolucao(Veltatec.Data.Framework.Manager.IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria, UsuarioVO usuario)
        {
            // Only an own invoice whose CFOP is marked as a return has a supplier-side return
            // record to cancel; for any other CFOP the method returns without touching the
            // database. A null notaFiscalPropria or a null Cfop throws a NullReferenceException at
            // this check.
            if (notaFiscalPropria.Cfop.IsDevolucao)
            {
                // This new instance is passed as the second argument and is also the object the
                // field and criteria lambdas refer to. The variable is then overwritten with the
                // lookup result.
                NotaFiscalFornecedorDevolucaoVO notaFiscalFornecedorDevolucao = new NotaFiscalFornecedorDevolucaoVO();
                // Fetches one return record, reading only the linked supplier invoice's company
                // id, model id, series and number plus NotaPropriaPrimaryKey. It filters on
                // NotaPropriaPrimaryKey equal to the own invoice's PrimaryKey, which the criteria
                // lambda captures from the parameter.
                notaFiscalFornecedorDevolucao = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorDevolucaoVO>(em, notaFiscalFornecedorDevolucao,
                    ExpressionList.New(
                        () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id,
                        () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id,
                        () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie,
                        () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero,
                        () => notaFiscalFornecedorDevolucao.NotaPropriaPrimaryKey),
                    DetachedCriteria.New(() => notaFiscalFornecedorDevolucao.NotaPropriaPrimaryKey == notaFiscalPropria.PrimaryKey));

                // When no return record is linked to this own invoice, the lookup result is null
                // and nothing is changed or saved.
                if (notaFiscalFornecedorDevolucao != null)
                {
                    // MakeLoaded is called on the fetched entity before any of its fields are
                    // assigned, and this order is kept as shown.
                    notaFiscalFornecedorDevolucao.MakeLoaded();
                    // The record is not deleted. Its state is set to
                    // DevolucaoEstadoEnum.Cancelado, and the cancellation details below go with
                    // it.
                    notaFiscalFornecedorDevolucao.Estado = DevolucaoEstadoEnum.Cancelado;
                    // DateTime.Now gives the local clock time of the machine running this code,
                    // not UTC.
                    notaFiscalFornecedorDevolucao.DataCancelamento = DateTime.Now;
                    // The user passed in by the caller is recorded as the one who cancelled, and
                    // is stored as given.
                    notaFiscalFornecedorDevolucao.UsuarioCancelamento = usuario;
                    // Save is given only the three cancellation members, so these are the changes
                    // this method asks the entity manager to write. Any other field set on the
                    // entity here would also need to be listed to be included.
                    em.Save(notaFiscalFornecedorDevolucao,
                        () => notaFiscalFornecedorDevolucao.Estado,
                        () => notaFiscalFornecedorDevolucao.DataCancelamento,
                        () => notaFiscalFornecedorDevolucao.UsuarioCancelamento
                    );
                }
            }
        }
    }
}
