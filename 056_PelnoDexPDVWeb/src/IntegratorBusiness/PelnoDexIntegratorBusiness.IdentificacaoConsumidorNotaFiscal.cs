/*
 * Records a consumer's identification for an atendimento and looks up own-issued fiscal notes
 * (NotaFiscalPropriaVO) by several keys. A short overload wraps the municipality in a new
 * PessoaEnderecoVO and forwards to the full overload. The full overload copies every field into an
 * AtendimentoIdentificacaoConsumidorVO, formats it and saves it through the caller's
 * IEntityManager. Each lookup builds an empty NotaFiscalPropriaVO only as a target for lambda
 * expressions: one ExpressionList names the properties to read and a DetachedCriteria holds
 * equality filters. It then returns whatever EntityUtils.GetEntityByCriteria yields, while
 * GetUltimoNumeroNotaFiscalPropria returns the highest Numero for a company, model and series.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class PelnoDexIntegratorBusiness
    {
        /// <summary>
        /// Short form for callers that know only the municipality: complemento and enderecoTipo are
        /// passed as null and padrao as false, so the saved record carries the municipality's name
        /// and UF but no address type or complement.
        /// </summary>
        private static void GerarAtendimentoIdentificacaoConsumidor(IEntityManager em, AtendimentoVO atendimento,
            string nomeRazao, string cpfCnpj, string rgIe, string ieProdutor, string endereco, string numero,
            string bairro, string cep, string fone, string email, MunicipioVO municipio)
        {
            // Only Municipio is set on this wrapper, since the full overload reads the
            // municipality through pessoaEndereco rather than taking it directly.
            var pessoaEndereco = new PessoaEnderecoVO()
            {
                Municipio = municipio,
            };
            GerarAtendimentoIdentificacaoConsumidor(em, atendimento,
            nomeRazao: nomeRazao, cpfCnpj: cpfCnpj, rgIe: rgIe, ieProdutor: ieProdutor, endereco: endereco, numero: numero,
            bairro: bairro, cep: cep, fone: fone, email: email, complemento: null, enderecoTipo: null,
            padrao: false, pessoaEndereco: pessoaEndereco);
        }

        /// <summary>
        /// Builds one AtendimentoIdentificacaoConsumidorVO from the arguments and saves it;
        /// pessoaEndereco may be null, in which case the address id and every municipality field
        /// stay null.
        /// </summary>
        private static void GerarAtendimentoIdentificacaoConsumidor(IEntityManager em, AtendimentoVO atendimento,
            string nomeRazao, string cpfCnpj, string rgIe, string ieProdutor, string endereco, string numero,
            string bairro, string cep, string fone, string email,
            string complemento, string enderecoTipo, bool padrao, PessoaEnderecoVO pessoaEndereco)
        {
            var atendimentoIdentificacaoConsumidor = new AtendimentoIdentificacaoConsumidorVO();
            atendimentoIdentificacaoConsumidor.Atendimento = atendimento;
            atendimentoIdentificacaoConsumidor.NomeRazao = nomeRazao;
            atendimentoIdentificacaoConsumidor.CpfCnpj = cpfCnpj;
            // A non-empty ieProdutor takes precedence over rgIe; null or "" falls back, e.g.
            // ieProdutor "" with rgIe "123" stores "123".
            atendimentoIdentificacaoConsumidor.RgIe = ieProdutor?.Length > 0 ? ieProdutor : rgIe;
            atendimentoIdentificacaoConsumidor.Endereco = endereco;
            atendimentoIdentificacaoConsumidor.Numero = numero;
            atendimentoIdentificacaoConsumidor.Bairro = bairro;
            atendimentoIdentificacaoConsumidor.Complemento = complemento;
            atendimentoIdentificacaoConsumidor.Cep = cep;
            atendimentoIdentificacaoConsumidor.Fone = fone;
            atendimentoIdentificacaoConsumidor.Email = email;
            atendimentoIdentificacaoConsumidor.EnderecoTipoDescricao = enderecoTipo;
            atendimentoIdentificacaoConsumidor.Padrao = padrao;

            // The null-conditional chain leaves these fields null instead of throwing when
            // pessoaEndereco or its Municipio is missing.
            atendimentoIdentificacaoConsumidor.EnderecoId = pessoaEndereco?.Id;
            atendimentoIdentificacaoConsumidor.Municipio = pessoaEndereco?.Municipio;
            atendimentoIdentificacaoConsumidor.MunicipioNome = pessoaEndereco?.Municipio?.Nome;
            atendimentoIdentificacaoConsumidor.MunicipioUf = pessoaEndereco?.Municipio?.Sigla;

            // Runs on the fully populated entity right before saving, so any new assignment must
            // go above this call for its value to be formatted too.
            EntityUtils.FormatAllValues(atendimentoIdentificacaoConsumidor);

            // Only saves through em; no transaction is opened or committed here, so that is left
            // to the caller.
            em.Save(atendimentoIdentificacaoConsumidor);
        }

        /// <summary>
        /// Highest existing note number for one company, model and series; the aggregate is read as
        /// decimal and cast to double, matching the double type used for Numero in the lookups
        /// below.
        /// </summary>
        public static double GetUltimoNumeroNotaFiscalPropria(IEntityManager em, double empresaId, string modeloId, string serie)
        {
            var notaFiscalPropria = new NotaFiscalPropriaVO();
            // The lambda over the throwaway instance only names the Numero column for the
            // aggregate; the three conditions are combined as filters.
            var ultimoNumero = (double)EntityUtils.GetMaxValue<decimal>(em, notaFiscalPropria, () => notaFiscalPropria.Numero, 
                DetachedCriteria.New(() => notaFiscalPropria.Modelo.Id == modeloId,
                                        () => notaFiscalPropria.Serie == serie,
                                        () => notaFiscalPropria.Empresa.Id == empresaId));
            return ultimoNumero;
        }

        public static NotaFiscalPropriaVO GetNotaFiscalPropriaByVenda(IEntityManager em,
            VendaVO venda)
        {
            // A sale with no linked note returns null early; without this check the criteria
            // lambdas below would dereference venda.NotaFiscalPropria and throw.
            if (venda.NotaFiscalPropria == null)
                return null;

            var notaFiscalPropriaElretec = new NotaFiscalPropriaVO();
            // Matches on the four-part key of the sale's note (company, model, series, number) and
            // asks only for the key, Estado and operation ids, so other properties of the result
            // should not be relied on.
            notaFiscalPropriaElretec = EntityUtils.GetEntityByCriteria(em, notaFiscalPropriaElretec,
                ExpressionList.New(() => notaFiscalPropriaElretec.Empresa.Id, () => notaFiscalPropriaElretec.Modelo.Id,
                () => notaFiscalPropriaElretec.Serie, () => notaFiscalPropriaElretec.Numero, () => notaFiscalPropriaElretec.Estado,
                () => notaFiscalPropriaElretec.Operacao.Id, () => notaFiscalPropriaElretec.Operacao.Empresa.Id),
                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(() => notaFiscalPropriaElretec.Empresa.Id == venda.NotaFiscalPropria.Empresa.Id,
                () => notaFiscalPropriaElretec.Modelo.Id == venda.NotaFiscalPropria.Modelo.Id, () => notaFiscalPropriaElretec.Serie == venda.NotaFiscalPropria.Serie,
                () => notaFiscalPropriaElretec.Numero == venda.NotaFiscalPropria.Numero));
            return notaFiscalPropriaElretec;
        }

        /// <summary>
        /// Same four-part key as above but from explicit arguments, and narrowed to notes flagged
        /// IsPDV whose Estado is Incompleta, so a completed or non-PDV note with that number does
        /// not match.
        /// </summary>
        public static NotaFiscalPropriaVO GetNotaFiscalPropriaIncompletaById(IEntityManager em, double empresaId, string modeloId, string serie, double numeroNf)
        {
            var notaFiscalPropriaElretec = new NotaFiscalPropriaVO();
            // Estado is compared as int on both sides of the filter rather than as the enum type.
            notaFiscalPropriaElretec = EntityUtils.GetEntityByCriteria(em, notaFiscalPropriaElretec,
                ExpressionList.New(() => notaFiscalPropriaElretec.Empresa.Id, () => notaFiscalPropriaElretec.Modelo.Id,
                () => notaFiscalPropriaElretec.Serie, () => notaFiscalPropriaElretec.Numero, () => notaFiscalPropriaElretec.Estado,
                () => notaFiscalPropriaElretec.Operacao.Id, () => notaFiscalPropriaElretec.Operacao.Empresa.Id),
                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(() => notaFiscalPropriaElretec.Empresa.Id == empresaId,
                () => notaFiscalPropriaElretec.Modelo.Id == modeloId, () => notaFiscalPropriaElretec.Serie == serie,
                () => notaFiscalPropriaElretec.Numero == numeroNf, () => notaFiscalPropriaElretec.IsPDV == true, 
                () => (int)notaFiscalPropriaElretec.Estado == (int)(NotaFiscalPropriaEstado.Incompleta)));
            return notaFiscalPropriaElretec;
        }

        /// <summary>
        /// Finds the incomplete PDV note by its operation instead of its number; operacao and its
        /// Empresa must be non-null, since both ids are read to build the filter.
        /// </summary>
        public static NotaFiscalPropriaVO GetNotaFiscalPropriaIncompletaByOperacao(IEntityManager em, OperacaoVO operacao)
        {
            var notaFiscalPropriaElretec = new NotaFiscalPropriaVO();
            notaFiscalPropriaElretec = EntityUtils.GetEntityByCriteria(em, notaFiscalPropriaElretec,
                ExpressionList.New(() => notaFiscalPropriaElretec.Empresa.Id, () => notaFiscalPropriaElretec.Modelo.Id,
                () => notaFiscalPropriaElretec.Serie, () => notaFiscalPropriaElretec.Numero, () => notaFiscalPropriaElretec.Estado, 
                () => notaFiscalPropriaElretec.Operacao.Id, () => notaFiscalPropriaElretec.Operacao.Empresa.Id),
                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(() => notaFiscalPropriaElretec.Operacao.Id == operacao.Id,
                () => notaFiscalPropriaElretec.Operacao.Empresa.Id == operacao.Empresa.Id, () => notaFiscalPropriaElretec.IsPDV == true, 
                () => (int)notaFiscalPropriaElretec.Estado == (int)(NotaFiscalPropriaEstado.Incompleta)));
            return notaFiscalPropriaElretec;
        }

        public static NotaFiscalPropriaVO GetNotaFiscalPropriaByNFePdv(IEntityManager em, double empresaId, NfeVO nfePdv)
        {
            var notaFiscalPropriaElretec = new NotaFiscalPropriaVO();
            // Reads a wider set than the other lookups: protocol numbers for authorization,
            // cancellation and inutilization, CFOP with its IsForaUF flag, the access key, the
            // operation's user, and the emitter's identification, address and phone fields.
            notaFiscalPropriaElretec = EntityUtils.GetEntityByCriteria(em, notaFiscalPropriaElretec,
                ExpressionList.New(() => notaFiscalPropriaElretec.Empresa.Id, () => notaFiscalPropriaElretec.Modelo.Id,
                () => notaFiscalPropriaElretec.Numero, () => notaFiscalPropriaElretec.Serie,
                () => notaFiscalPropriaElretec.Operacao, () => notaFiscalPropriaElretec.Operacao.Empresa.Id, () => notaFiscalPropriaElretec.Operacao.Usuario.Id,
                () => notaFiscalPropriaElretec.Estado, () => notaFiscalPropriaElretec.NumeroProtocolo, () => notaFiscalPropriaElretec.NumeroProtocoloCancelamento,
                () => notaFiscalPropriaElretec.NumeroProtocoloInutilizacao, () => notaFiscalPropriaElretec.Cfop.Id, () => notaFiscalPropriaElretec.Cfop.IsForaUF,
                () => notaFiscalPropriaElretec.Chave, () => notaFiscalPropriaElretec.EmitentePessoa.Id, () => notaFiscalPropriaElretec.EmitenteApelidoFantasia,
                () => notaFiscalPropriaElretec.EmitenteNomeRazao, () => notaFiscalPropriaElretec.EmitenteCpfCnpj, () => notaFiscalPropriaElretec.EmitenteRgIe,
                () => notaFiscalPropriaElretec.EmitenteRegimeFiscal, () => notaFiscalPropriaElretec.EmitenteBairro, () => notaFiscalPropriaElretec.EmitenteCep,
                () => notaFiscalPropriaElretec.EmitenteEndereco, () => notaFiscalPropriaElretec.EmitenteMunicipioId, () => notaFiscalPropriaElretec.EmitenteMunicipio,
                () => notaFiscalPropriaElretec.EmitenteUF, () => notaFiscalPropriaElretec.EmitenteTelefone),
                DetachedCriteria.New(() => notaFiscalPropriaElretec.Modelo.Id == nfePdv.Modelo,
                () => notaFiscalPropriaElretec.Serie == nfePdv.Serie, () => notaFiscalPropriaElretec.Numero == nfePdv.NumeroNf.ToDouble(),
                () => notaFiscalPropriaElretec.Empresa.Id == empresaId));
            return notaFiscalPropriaElretec;
        }

    }
}
