/*
 * Looks up a person by document number, either an individual by CPF or a company by CNPJ, through
 * the IEntityManager the caller supplies, loading only the field paths named by the
 * expression-list helpers. When a match exists, three further queries keyed by the person's Id
 * fetch its addresses, phones and emails. A private overload then flattens the entity and those
 * lists into result DTOs with formatted strings and nullable Ids. A missing person gives a null
 * result, and an empty child list gives a null list that the mapping skips, so the matching result
 * list stays unassigned.
 */
using System;
using System.Collections.Generic;

using Veltatec.Serialization.Serializers;

using Veltatec.Base.Utils;

using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Enum;

using PelnoDex.Domain.Entities.Cadastro.Pessoa;

using PelnoDex.Business.Services.Pessoa.Results;

namespace PelnoDex.Business.Services.Pessoa
{
    /// <summary>
    /// Holds no fields, so each call depends only on the entity manager and arguments passed in.
    /// </summary>
    public static class PessoaServiceBusiness
    {
        #region Methods

        /// <summary>
        /// Matches Pessoa.CpfCnpj exactly against cpf, so a caller passing a formatted or
        /// differently padded number must normalize it to the stored form first.
        /// </summary>
        public static PessoaFisicaServiceResult GetPessoaFisicaResult(IEntityManager em, String cpf, String data)
        {
            // This instance is both passed as the query root and captured by the criterion lambda,
            // which expresses the CPF condition as a path on it.
            PessoaFisicaVO pessoaVO = new PessoaFisicaVO();

            PessoaFisicaVO pessoaFisicaVO = em.GetEntityByCriteria<PessoaFisicaVO>(pessoaVO, GetPessoaFisicaExpressionList(), DetachedCriteria.New(() => pessoaVO.Pessoa.CpfCnpj == cpf));

            // No matching row yields null, not an empty result, so callers must test for null
            // before reading Status or any list.
            if (pessoaFisicaVO == null)
                return null;

            // Runs three more queries, one per child table, each filtered by the Id of the person
            // just loaded.
            return GetPessoaFisicaResult(pessoaFisicaVO, GetPessoaEnderecoList(em, pessoaFisicaVO.Pessoa), GetPessoaFoneList(em, pessoaFisicaVO.Pessoa), GetPessoaEmailList(em, pessoaFisicaVO.Pessoa));
        }

        /// <summary>
        /// Same flow as the individual lookup, but against the company entity and matched on
        /// Pessoa.CpfCnpj equal to cnpj.
        /// </summary>
        public static PessoaJuridicaServiceResult GetPessoaJuridicaResult(IEntityManager em, String cnpj)
        {
            PessoaJuridicaVO pessoaJuridicaVO = new PessoaJuridicaVO();

            PessoaJuridicaVO pessoaJuridicaCaptura = em.GetEntityByCriteria<PessoaJuridicaVO>(pessoaJuridicaVO, GetPessoaJuridicaExpressionList(), DetachedCriteria.New(() => pessoaJuridicaVO.Pessoa.CpfCnpj == cnpj));

            // As with the individual lookup, a missing company returns null to the caller.
            if (pessoaJuridicaCaptura == null)
                return null;

            return GetPessoaJuridicaResult(pessoaJuridicaCaptura, GetPessoaEnderecoList(em, pessoaJuridicaCaptura.Pessoa), GetPessoaFoneList(em, pessoaJuridicaCaptura.Pessoa), GetPessoaEmailList(em, pessoaJuridicaCaptura.Pessoa));
        }

        /// <summary>
        /// Copies the individual's base fields unconditionally, so Pessoa and NascimentoData must
        /// have been loaded by the main query. Optional relations and the nullable issue date are
        /// assigned only when present, leaving those properties unassigned otherwise.
        /// </summary>
        private static PessoaFisicaServiceResult GetPessoaFisicaResult(PessoaFisicaVO pessoaFisicaVO, List<PessoaEnderecoVO> pessoaEnderecoList, List<PessoaFoneVO> pessoaFoneList, List<PessoaEmailVO> pessoaEmailList)
        {
            PessoaFisicaServiceResult pessoaFisicaResult = new PessoaFisicaServiceResult()
            {
                PessoaFisica = new PessoaFisicaResult()
                {
                    Cpf = pessoaFisicaVO.Pessoa.CpfCnpj.ToJsonEmptyString(),
                    Nome = pessoaFisicaVO.Pessoa.NomeRazao.ToJsonEmptyString(),
                    NascimentoData = pessoaFisicaVO.NascimentoData.ToString("dd/MM/yyyy").ToJsonEmptyString(),
                    Sexo = pessoaFisicaVO.Sexo.ToJsonEmptyString(),
                    SituacaoReceita = pessoaFisicaVO.Pessoa.SituacaoReceita.ToJsonEmptyString(),
                    Rg = pessoaFisicaVO.Pessoa.RgIe.ToJsonEmptyString(),
                    Apelido = pessoaFisicaVO.Pessoa.ApelidoFantasia.ToJsonEmptyString(),
                    FiliacaoPaiNome = pessoaFisicaVO.FiliacaoPaiNome.ToJsonEmptyString(),
                    FiliacaoMaeNome = pessoaFisicaVO.FiliacaoMaeNome.ToJsonEmptyString(),
                    ConjugeNome = pessoaFisicaVO.ConjugeNome.ToJsonEmptyString()
                }
            };

            // The null-conditional check covers both a missing issuing-body relation and a missing
            // Sigla on it.
            if (pessoaFisicaVO.RgOrgaoEmissor?.Sigla != null)
                pessoaFisicaResult.PessoaFisica.RgOrgaoEmissorSigla =  pessoaFisicaVO.RgOrgaoEmissor.Sigla.ToJsonEmptyString();

            if (pessoaFisicaVO.RgOrgaoEmissorUF?.Sigla != null)
                pessoaFisicaResult.PessoaFisica.RgOrgaoEmissorUFSigla = pessoaFisicaVO.RgOrgaoEmissorUF.Sigla.ToJsonEmptyString();

            // RgDataEmissao is nullable; it is formatted the same way as the birth date only when
            // it holds a value.
            if (pessoaFisicaVO.RgDataEmissao.HasValue)
                pessoaFisicaResult.PessoaFisica.RgDataEmissao = pessoaFisicaVO.RgDataEmissao.ToDateTime().ToString("dd/MM/yyyy").ToJsonEmptyString();

            if (pessoaFisicaVO.EstadoCivil?.Descricao != null)
                pessoaFisicaResult.PessoaFisica.EstadoCivilDescricao = pessoaFisicaVO.EstadoCivil.Descricao.ToJsonEmptyString();

            // For a null list, ?.Count yields null and the lifted comparison with 0 is false, so
            // both null and empty lists skip this block and Enderecos stays unassigned.
            if (pessoaEnderecoList?.Count > 0)
            {
                pessoaFisicaResult.Enderecos = new List<PessoaEnderecoResult>();
                // Produces one result per address row, in the order the query returned them, with
                // no deduplication.
                foreach (PessoaEnderecoVO pessoaEnderecoVO in pessoaEnderecoList)
                {
                    PessoaEnderecoResult pessoaEnderecoResult = new PessoaEnderecoResult()
                    {
                        Logradouro = pessoaEnderecoVO.Descricao.ToJsonEmptyString(),
                        Numero = pessoaEnderecoVO.Numero.ToJsonEmptyString(),
                        Complemento = pessoaEnderecoVO.Complemento.ToJsonEmptyString(),
                        Cep = pessoaEnderecoVO.Cep.ToJsonEmptyString(),
                        Padrao = pessoaEnderecoVO.Padrao
                    };

                    // Ids are copied through ?. so a missing Bairro gives a null BairroId, while
                    // the name is set only when both the relation and its Nome exist.
                    pessoaEnderecoResult.BairroId = pessoaEnderecoVO.Bairro?.Id;
                    if (pessoaEnderecoVO.Bairro?.Nome != null)
                        pessoaEnderecoResult.BairroNome = pessoaEnderecoVO.Bairro.Nome.ToJsonEmptyString();

                    pessoaEnderecoResult.MunicipioId = pessoaEnderecoVO.Municipio?.Id;
                    if (pessoaEnderecoVO.Municipio?.Nome != null)
                        pessoaEnderecoResult.MunicipioNome = pessoaEnderecoVO.Municipio.Nome.ToJsonEmptyString();
                    // Requires both Municipio and its UF to be present before the state
                    // abbreviation is copied.
                    if (pessoaEnderecoVO.Municipio?.UF?.Sigla != null)
                        pessoaEnderecoResult.UfSigla = pessoaEnderecoVO.Municipio.UF.Sigla.ToJsonEmptyString();

                    // Country and address-type relations follow the same rule: nullable Id always
                    // assigned, text only when present.
                    pessoaEnderecoResult.PaisId = pessoaEnderecoVO.Pais?.Id;
                    if (pessoaEnderecoVO.Pais?.Nome != null)
                        pessoaEnderecoResult.PaisNome = pessoaEnderecoVO.Pais.Nome.ToJsonEmptyString();

                    pessoaEnderecoResult.EnderecoTipoId = pessoaEnderecoVO.EnderecoTipo?.Id;
                    if (pessoaEnderecoVO.EnderecoTipo?.Descricao != null)
                        pessoaEnderecoResult.EnderecoTipoDescricao = pessoaEnderecoVO.EnderecoTipo.Descricao.ToJsonEmptyString();


                    pessoaFisicaResult.Enderecos.Add(pessoaEnderecoResult);
                }
            }

            // Phones follow the same null-or-empty rule as addresses, leaving Telefones unassigned
            // when there are none.
            if (pessoaFoneList?.Count > 0)
            {
                pessoaFisicaResult.Telefones = new List<PessoaTelefoneResult>();
                foreach (PessoaFoneVO pessoaFoneVO in pessoaFoneList)
	            {
                    PessoaTelefoneResult pessoaTelefoneResult = new PessoaTelefoneResult()
                    {
                        Fone = pessoaFoneVO.Fone.ToJsonEmptyString(),
                        Padrao = pessoaFoneVO.Padrao
                    };

                    // The phone-type description is copied only when the type relation and its
                    // Descricao are both present.
                    if (pessoaFoneVO.FoneTipo?.Descricao != null)
                        pessoaTelefoneResult.FoneTipoDescricao = pessoaFoneVO.FoneTipo.Descricao.ToJsonEmptyString();

                    pessoaFisicaResult.Telefones.Add(pessoaTelefoneResult);
	            }
            }

            // Only the address text is copied for each email; no default flag or type is carried.
            if (pessoaEmailList?.Count > 0)
            {
                pessoaFisicaResult.Emails = new List<PessoaEmailResult>();
                foreach (PessoaEmailVO pessoaEmailVO in pessoaEmailList)
                {
                    pessoaFisicaResult.Emails.Add(new PessoaEmailResult()
                    {
                        Email = pessoaEmailVO.Email.ToJsonEmptyString()
                    });
                }
            }

            return pessoaFisicaResult;
        }

        /// <summary>
        /// Mirrors the individual mapping for the company entity; the address, phone and email
        /// blocks match the individual overload and must be changed together to keep both result
        /// shapes alike.
        /// </summary>
        private static PessoaJuridicaServiceResult GetPessoaJuridicaResult(PessoaJuridicaVO pessoaJuridicaVO, List<PessoaEnderecoVO> pessoaEnderecoList, List<PessoaFoneVO> pessoaFoneList, List<PessoaEmailVO> pessoaEmailList)
        {
            PessoaJuridicaServiceResult pessoaJuridicaResult = new PessoaJuridicaServiceResult()
            {
                PessoaJuridica = new PessoaJuridicaResult()
                {
                    Razao = pessoaJuridicaVO.Pessoa.NomeRazao.ToJsonEmptyString(),
                    Fantasia = pessoaJuridicaVO.Pessoa.ApelidoFantasia.ToJsonEmptyString(),
                    Cnpj = pessoaJuridicaVO.Pessoa.CpfCnpj.ToJsonEmptyString(),
                    Ie = pessoaJuridicaVO.Pessoa.RgIe.ToJsonEmptyString(),
                    IeProdutor = pessoaJuridicaVO.Pessoa.IeProdutor.ToJsonEmptyString(),
                    SituacaoReceita = pessoaJuridicaVO.Pessoa.SituacaoReceita.ToJsonEmptyString(),
                    InscricaoMunicipal = pessoaJuridicaVO.InscricaoMunicipal.ToJsonEmptyString(),
                    Suframa = pessoaJuridicaVO.Suframa.ToJsonEmptyString()
                }
            };

            // DataFundacao is nullable; like the RG issue date, it is formatted as "dd/MM/yyyy"
            // only when it has a value.
            if (pessoaJuridicaVO.DataFundacao.HasValue)
                pessoaJuridicaResult.PessoaJuridica.DataFundacao = pessoaJuridicaVO.DataFundacao.ToDateTime().ToString("dd/MM/yyyy").ToJsonEmptyString();

            // Same address flattening as in the individual overload, including nullable Ids and
            // conditionally set names.
            if (pessoaEnderecoList?.Count > 0)
            {
                pessoaJuridicaResult.Enderecos = new List<PessoaEnderecoResult>();
                foreach (PessoaEnderecoVO pessoaEnderecoVO in pessoaEnderecoList)
                {
                    PessoaEnderecoResult pessoaEnderecoResult = new PessoaEnderecoResult()
                    {
                        Logradouro = pessoaEnderecoVO.Descricao.ToJsonEmptyString(),
                        Numero = pessoaEnderecoVO.Numero.ToJsonEmptyString(),
                        Complemento = pessoaEnderecoVO.Complemento.ToJsonEmptyString(),
                        Cep = pessoaEnderecoVO.Cep.ToJsonEmptyString(),
                        Padrao = pessoaEnderecoVO.Padrao
                    };

                    pessoaEnderecoResult.BairroId = pessoaEnderecoVO.Bairro?.Id;
                    if (pessoaEnderecoVO.Bairro?.Nome != null)    
                        pessoaEnderecoResult.BairroNome = pessoaEnderecoVO.Bairro.Nome.ToJsonEmptyString();

                    pessoaEnderecoResult.MunicipioId = pessoaEnderecoVO.Municipio?.Id;
                    if (pessoaEnderecoVO.Municipio?.Nome != null)
                        pessoaEnderecoResult.MunicipioNome = pessoaEnderecoVO.Municipio.Nome.ToJsonEmptyString();
                    if (pessoaEnderecoVO.Municipio?.UF?.Sigla != null)
                        pessoaEnderecoResult.UfSigla = pessoaEnderecoVO.Municipio.UF.Sigla.ToJsonEmptyString();

                    pessoaEnderecoResult.PaisId = pessoaEnderecoVO.Pais?.Id;
                    if (pessoaEnderecoVO.Pais?.Nome != null)
                        pessoaEnderecoResult.PaisNome = pessoaEnderecoVO.Pais.Nome.ToJsonEmptyString();

                    pessoaEnderecoResult.EnderecoTipoId = pessoaEnderecoVO.EnderecoTipo?.Id;
                    if (pessoaEnderecoVO.EnderecoTipo?.Descricao != null)
                        pessoaEnderecoResult.EnderecoTipoDescricao = pessoaEnderecoVO.EnderecoTipo.Descricao.ToJsonEmptyString();


                    pessoaJuridicaResult.Enderecos.Add(pessoaEnderecoResult);
                }
            }

            if (pessoaFoneList?.Count > 0)
            {
                pessoaJuridicaResult.Telefones = new List<PessoaTelefoneResult>();
                foreach (PessoaFoneVO pessoaFoneVO in pessoaFoneList)
                {
                    PessoaTelefoneResult pessoaTelefoneResult = new PessoaTelefoneResult()
                    {
                        Fone = pessoaFoneVO.Fone.ToJsonEmptyString(),
                        Padrao = pessoaFoneVO.Padrao
                    };

                    // The nested checks have the same effect as the ?. check used for phone types
                    // in the individual overload.
                    if (pessoaFoneVO.FoneTipo != null)
                    {
                        if (pessoaFoneVO.FoneTipo.Descricao != null)
                            pessoaTelefoneResult.FoneTipoDescricao = pessoaFoneVO.FoneTipo.Descricao.ToJsonEmptyString();
                    }

                    pessoaJuridicaResult.Telefones.Add(pessoaTelefoneResult);
                }
            }

            if (pessoaEmailList?.Count > 0)
            {
                pessoaJuridicaResult.Emails = new List<PessoaEmailResult>();
                foreach (PessoaEmailVO pessoaEmailVO in pessoaEmailList)
                {
                    pessoaJuridicaResult.Emails.Add(new PessoaEmailResult()
                    {
                        Email = pessoaEmailVO.Email.ToJsonEmptyString()
                    });
                }
            }

            return pessoaJuridicaResult;
        }

        /// <summary>
        /// Loads every address whose Pessoa.Id equals the given person's Id, fetching only the
        /// paths from GetPessoaEnderecoExpressionList.
        /// </summary>
        private static List<PessoaEnderecoVO> GetPessoaEnderecoList(IEntityManager em, PessoaVO pessoa)
        {
            PessoaEnderecoVO pessoaEnderecoVO = new PessoaEnderecoVO();

            IList<PessoaEnderecoVO> pessoaEnderecoVOList = em.GetAllList<PessoaEnderecoVO>
            (
                pessoaEnderecoVO,
                GetPessoaEnderecoExpressionList(),
                DetachedCriteria.New
                (
                    () => pessoaEnderecoVO.Pessoa.Id == pessoa.Id
                )
            );

            // Copies the rows into a new List when any exist; zero rows give null, which the
            // mapping overloads treat like an empty list.
            if (pessoaEnderecoVOList.Count > 0)
                return new List<PessoaEnderecoVO>(pessoaEnderecoVOList);

            return null;
        }

        /// <summary>
        /// Same pattern as the address loader, for phone rows of the given person.
        /// </summary>
        private static List<PessoaFoneVO> GetPessoaFoneList(IEntityManager em, PessoaVO pessoa)
        {
            PessoaFoneVO pessoaFoneVO = new PessoaFoneVO();

            IList<PessoaFoneVO> pessoaFoneList = em.GetAllList<PessoaFoneVO>
            (
                pessoaFoneVO,
                GetPessoaFoneExpressionList(),
                DetachedCriteria.New
                (
                    () => pessoaFoneVO.Pessoa.Id == pessoa.Id
                )
            );

            if (pessoaFoneList.Count > 0)
                return new List<PessoaFoneVO>(pessoaFoneList);

            return null;
        }

        /// <summary>
        /// Same pattern again for email rows, fetching only the Email path.
        /// </summary>
        private static List<PessoaEmailVO> GetPessoaEmailList(IEntityManager em, PessoaVO pessoa)
        {
            PessoaEmailVO pessoaEmailVO = new PessoaEmailVO();

            IList<PessoaEmailVO> pessoaEmailList = em.GetAllList<PessoaEmailVO>
            (
                pessoaEmailVO,
                GetPessoaEmailExpressionList(),
                DetachedCriteria.New
                (
                    () => pessoaEmailVO.Pessoa.Id == pessoa.Id
                )
            );

            if (pessoaEmailList.Count > 0)
                return new List<PessoaEmailVO>(pessoaEmailList);

            return null;
        }

        /// <summary>
        /// Converts the lambda into a list of property-path strings that the main query uses to
        /// pick fields; the throwaway instance only names paths. The fourteen paths match what the
        /// individual mapping reads, so a field added to the mapping needs a matching entry here.
        /// </summary>
        private static List<String> GetPessoaFisicaExpressionList()
        {
            PessoaFisicaVO pessoaFisicaVO = new PessoaFisicaVO();

            return ExpressionProcessor.GetAccessPathList
            (
                () => ExpressionList.Fields
                (
                    pessoaFisicaVO.Pessoa.CpfCnpj,
                    pessoaFisicaVO.Pessoa.RgIe,
                    pessoaFisicaVO.Pessoa.NomeRazao,
                    pessoaFisicaVO.Pessoa.ApelidoFantasia,
                    pessoaFisicaVO.Pessoa.SituacaoReceita,
                    pessoaFisicaVO.RgOrgaoEmissor.Sigla,
                    pessoaFisicaVO.RgOrgaoEmissorUF.Sigla,
                    pessoaFisicaVO.RgDataEmissao,
                    pessoaFisicaVO.NascimentoData,
                    pessoaFisicaVO.Sexo,
                    pessoaFisicaVO.FiliacaoPaiNome,
                    pessoaFisicaVO.FiliacaoMaeNome,
                    pessoaFisicaVO.EstadoCivil.Descricao,
                    pessoaFisicaVO.ConjugeNome
                )
            );
        }

        /// <summary>
        /// Names the nine paths the company mapping reads, including the nullable DataFundacao.
        /// </summary>
        private static List<String> GetPessoaJuridicaExpressionList()
        {
            PessoaJuridicaVO pessoaJuridicaVO = new PessoaJuridicaVO();

            return ExpressionProcessor.GetAccessPathList
            (
                () => ExpressionList.Fields
                (
                    pessoaJuridicaVO.Pessoa.NomeRazao,
                    pessoaJuridicaVO.Pessoa.ApelidoFantasia,
                    pessoaJuridicaVO.Pessoa.CpfCnpj,
                    pessoaJuridicaVO.Pessoa.RgIe,
                    pessoaJuridicaVO.Pessoa.IeProdutor,
                    pessoaJuridicaVO.Pessoa.SituacaoReceita,
                    pessoaJuridicaVO.InscricaoMunicipal,
                    pessoaJuridicaVO.Suframa,
                    pessoaJuridicaVO.DataFundacao
                )
            );
        }

        /// <summary>
        /// Includes the Id of each related record (Bairro, Municipio, EnderecoTipo, Pais) because
        /// the mapping copies those Ids into the result, alongside their display texts.
        /// </summary>
        private static List<String> GetPessoaEnderecoExpressionList()
        {
            PessoaEnderecoVO pessoaEnderecoVO = new PessoaEnderecoVO();

            return ExpressionProcessor.GetAccessPathList
            (
                () => ExpressionList.Fields
                (
                    pessoaEnderecoVO.Id,
                    pessoaEnderecoVO.Descricao,
                    pessoaEnderecoVO.Numero,
                    pessoaEnderecoVO.Complemento,
                    pessoaEnderecoVO.Cep,
                    pessoaEnderecoVO.Bairro.Id,
                    pessoaEnderecoVO.Bairro.Nome,
                    pessoaEnderecoVO.Municipio.Id,
                    pessoaEnderecoVO.Municipio.Nome,
                    pessoaEnderecoVO.Municipio.UF.Sigla,
                    pessoaEnderecoVO.EnderecoTipo.Id,
                    pessoaEnderecoVO.EnderecoTipo.Descricao,
                    pessoaEnderecoVO.Pais.Id,
                    pessoaEnderecoVO.Pais.Nome,
                    pessoaEnderecoVO.Padrao
                )
            );
        }

        /// <summary>
        /// Lists the phone number, type description and default flag, matching what the phone
        /// mapping reads.
        /// </summary>
        private static List<String> GetPessoaFoneExpressionList()
        {
            PessoaFoneVO pessoaFoneVO = new PessoaFoneVO();

            return ExpressionProcessor.GetAccessPathList
            (
                () => ExpressionList.Fields
                (
                    pessoaFoneVO.Fone,
                    pessoaFoneVO.FoneTipo.Descricao,
                    pessoaFoneVO.Padrao
                )
            );
        }

        private static List<String> GetPessoaEmailExpressionList()
        {
            PessoaEmailVO pessoaEmailVO = new PessoaEmailVO();

            return ExpressionProcessor.GetAccessPathList
            (
                () => ExpressionList.Fields
                (
                    pessoaEmailVO.Email
                )
            );
        }

        #endregion
    }
}
