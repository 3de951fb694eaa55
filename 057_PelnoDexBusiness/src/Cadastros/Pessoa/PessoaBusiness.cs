/*
 * Static helpers that look up and save person records, plus their addresses, phones,
 * neighbourhoods, municipalities and company or supplier links. Most operations come in pairs. One
 * overload gets an entity manager, either through DoTransaction on PelnoDexEntity or with
 * CreateEntityManager in a using block, and hands it to the overload that takes an IEntityManager,
 * so several calls can share one manager. Each query builds a blank VO and uses lambdas over its
 * properties both to list the columns to load (ExpressionList) and to filter (DetachedCriteria).
 * Writers such as SalvarFoneComoPadrao and GetOrCadastraBairroByNome read first and then save
 * through the same manager.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Cadastros.Pessoa {
    /// <summary>
    /// Holds no state: there are no fields, and every member is static, so calls never affect each
    /// other except through the database.
    /// </summary>
    public static class PessoaBusiness {
        #region Pessoa
        /// <summary>
        /// Runs the lookup through DoTransaction with the manager it supplies.
        /// </summary>
        public static PessoaVO GetPessoaByCpfCnpj(string cpfCnpj) {
            return typeof(PelnoDexEntity).DoTransaction(em => GetPessoaByCpfCnpj(em, cpfCnpj));
        }

        /// <summary>
        /// Only the eight listed properties are requested. Nothing here enforces a unique CpfCnpj:
        /// FirstOrDefault takes the first row returned, or null when none matches.
        /// </summary>
        public static PessoaVO GetPessoaByCpfCnpj(IEntityManager em, string cpfCnpj) {
            var pessoa = new PessoaVO();
            // The blank pessoa instance is both the query template and the target of the lambdas,
            // which the framework reads as property paths rather than running them.
            var pessoas = em.GetAllArray(pessoa,
                                            ExpressionList.New(
                                            () => pessoa.CpfCnpj,
                                            () => pessoa.NomeRazao,
                                            () => pessoa.ApelidoFantasia,
                                            () => pessoa.RgIe,
                                            () => pessoa.TipoPessoa,
                                            () => pessoa.DataInclusao,
                                            () => pessoa.DataAlteracao,
                                            () => pessoa.IndicadorIe),
                                            DetachedCriteria.New(() => pessoa.CpfCnpj == cpfCnpj)
                                            );

            return pessoas.FirstOrDefault();
        }

        /// <summary>
        /// The filter goes through the Pessoa association to compare its CpfCnpj. Only the linked
        /// person's Id and InscricaoMunicipal are loaded.
        /// </summary>
        public static PessoaJuridicaVO GetPessoaJuridicaByCpfCnpj(IEntityManager em, string cpfCnpj) {
            var pessoa = new PessoaJuridicaVO();
            var pessoas = em.GetAllArray(pessoa,
                                            ExpressionList.New(
                                            () => pessoa.Pessoa.Id,
                                            () => pessoa.InscricaoMunicipal),
                                            DetachedCriteria.New(() => pessoa.Pessoa.CpfCnpj == cpfCnpj)
                                            );

            return pessoas.FirstOrDefault();
        }

        /// <summary>
        /// Loads only the linked Pessoa.Id, so the result mainly shows whether a natural-person row
        /// exists for that document.
        /// </summary>
        public static PessoaFisicaVO GetPessoaFisicaByCpfCnpj(IEntityManager em, string cpfCnpj) {
            var pessoa = new PessoaFisicaVO();
            var pessoas = em.GetAllArray(pessoa,
                                            ExpressionList.New(
                                            () => pessoa.Pessoa.Id),
                                            DetachedCriteria.New(() => pessoa.Pessoa.CpfCnpj == cpfCnpj)
                                            );

            return pessoas.FirstOrDefault();
        }

        #endregion

        #region Endereco
        /// <summary>
        /// Exact equality on Nome with no trimming or case folding, so "Centro" and "centro " count
        /// as different neighbourhoods.
        /// </summary>
        public static BairroVO GetBairroByNome(IEntityManager em, string bairro) {
            var bairroVO = new BairroVO();
            bairroVO = em.GetAllList(bairroVO,
                DetachedCriteria.New(() => bairroVO.Nome == bairro)
                ).FirstOrDefault();
            return bairroVO;
        }

        public static BairroVO GetOrCadastraBairroByNome(string bairro) {
            return typeof(PelnoDexEntity).DoTransaction(em => GetOrCadastraBairroByNome(em, bairro));
        }

        /// <summary>
        /// Get-or-create. For example, calling it with "Centro" when no such row exists saves a new
        /// BairroVO named "Centro" and returns it; a later call finds that row instead.
        /// </summary>
        public static BairroVO GetOrCadastraBairroByNome(IEntityManager em, string bairro) {
            var bairroVO = GetBairroByNome(em, bairro);
            if (bairroVO == null) {
                bairroVO = new BairroVO();
                bairroVO.Nome = bairro;
                // Saves through the caller's manager, so the insert belongs to whatever
                // transaction that manager holds.
                em.Save(bairroVO);
            }
            return bairroVO;
        }

        public static MunicipioVO GetMunicipioByIBGE(double ibge) {
            return typeof(PelnoDexEntity).DoTransaction(em => GetMunicipioByIBGE(em, ibge));
        }

        /// <summary>
        /// The ibge argument is compared with the municipality's Id, so the IBGE code must be
        /// stored as that Id.
        /// </summary>
        public static MunicipioVO GetMunicipioByIBGE(IEntityManager em, double ibge) {
            var municipioVO = new MunicipioVO();
            municipioVO = em.GetEntityByCriteria(municipioVO, DetachedCriteria.New(() => municipioVO.Id == ibge));
            return municipioVO;
        }

        public static PessoaEnderecoTipoVO GetEnderecoTipoByCodigo(double id) {
            return typeof(PelnoDexEntity).DoTransaction(em => GetEnderecoTipoByCodigo(em, id));
        }

        public static PessoaEnderecoTipoVO GetEnderecoTipoByCodigo(IEntityManager em, double id) {
            var enderecoTipoVO = new PessoaEnderecoTipoVO();
            enderecoTipoVO = em.GetEntityByCriteria(enderecoTipoVO, DetachedCriteria.New(() => enderecoTipoVO.Id == id));
            return enderecoTipoVO;
        }

        /// <summary>
        /// The manager is created here and disposed when the using block ends, after the lookup
        /// returns.
        /// </summary>
        public static PessoaEnderecoVO GetEnderecoPadrao(PessoaVO pessoa) {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                return GetEnderecoPadrao(em, pessoa);
            }
        }

        /// <summary>
        /// Projects only municipality fields (id, name, country name, sigla, UF). The address's own
        /// columns such as Cep or Numero are not in the list; GetFullEnderecoPadrao requests those.
        /// The filter requires both the person's Id and Padrao == true.
        /// </summary>
        public static PessoaEnderecoVO GetEnderecoPadrao(IEntityManager em, PessoaVO pessoa) {
            var pessoaEnderecoVO = new PessoaEnderecoVO();
            pessoaEnderecoVO = em.GetEntityByCriteria(pessoaEnderecoVO,
                ExpressionList.New(
                () => pessoaEnderecoVO.Municipio.Id,
                () => pessoaEnderecoVO.Municipio.Nome,
                () => pessoaEnderecoVO.Municipio.Pais.Nome,
                () => pessoaEnderecoVO.Municipio.Sigla,
                () => pessoaEnderecoVO.Municipio.UF),

                DetachedCriteria.New(
                () => pessoaEnderecoVO.Pessoa.Id == pessoa.Id,
                () => pessoaEnderecoVO.Padrao == true)
                );
            return pessoaEnderecoVO;
        }

        public static PessoaEnderecoVO GetEnderecoPadrao(PessoaVO pessoa, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions) {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                return GetEnderecoPadrao(em, pessoa, expressions);
            }
        }

        /// <summary>
        /// Same filter as above, but the caller decides which properties to load.
        /// </summary>
        public static PessoaEnderecoVO GetEnderecoPadrao(IEntityManager em, PessoaVO pessoa, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions) {
            var pessoaEnderecoVO = new PessoaEnderecoVO();
            pessoaEnderecoVO = em.GetEntityByCriteria(pessoaEnderecoVO,
                expressions,
                DetachedCriteria.New(
                () => pessoaEnderecoVO.Pessoa.Id == pessoa.Id,
                () => pessoaEnderecoVO.Padrao == true)
                );
            return pessoaEnderecoVO;
        }

        /// <summary>
        /// Loads the address's own fields, its Padrao flag, and the ids and names of its type,
        /// neighbourhood and municipality.
        /// </summary>
        public static PessoaEnderecoVO GetFullEnderecoPadrao(IEntityManager em, PessoaVO pessoa) {
            var pessoaEnderecoVO = new PessoaEnderecoVO();
            pessoaEnderecoVO = em.GetEntityByCriteria(pessoaEnderecoVO,
                ExpressionList.New(
                () => pessoaEnderecoVO.Id,
                () => pessoaEnderecoVO.Pessoa.Id,
                () => pessoaEnderecoVO.EnderecoTipo.Id,
                () => pessoaEnderecoVO.EnderecoTipo.Descricao,
                () => pessoaEnderecoVO.Cep,
                () => pessoaEnderecoVO.Descricao,
                () => pessoaEnderecoVO.Numero,
                () => pessoaEnderecoVO.Complemento,
                () => pessoaEnderecoVO.Bairro.Id,
                () => pessoaEnderecoVO.Bairro.Nome,
                () => pessoaEnderecoVO.Municipio.Id,
                () => pessoaEnderecoVO.Municipio.Nome,
                () => pessoaEnderecoVO.Municipio.Pais.Nome,
                () => pessoaEnderecoVO.Municipio.Sigla,
                () => pessoaEnderecoVO.Municipio.UF,
                () => pessoaEnderecoVO.Padrao),

                DetachedCriteria.New(
                () => pessoaEnderecoVO.Pessoa.Id == pessoa.Id,
                () => pessoaEnderecoVO.Padrao == true)
                );
            return pessoaEnderecoVO;
        }

        #endregion

        #region Tabelas
        /// <summary>
        /// Makes no database call. It returns a VO with only Id set, for use as a reference, e.g.
        /// GetFoneTipoByCodigo(1) gives a FoneTipo whose Id is 1 and whose other fields are unset.
        /// </summary>
        public static PessoaFoneTipoVO GetFoneTipoByCodigo(double id) {
            var foneTipo = new PessoaFoneTipoVO() {
                Id = id
            };
            return foneTipo;
        }
        #endregion

        #region Fone
        public static PessoaFoneVO GetFoneByNumero(PessoaVO pessoa, string fone) {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                return GetFoneByNumero(em, pessoa, fone);
            }
        }

        /// <summary>
        /// The input is cleaned with RemoveSpecials before matching, so a stored Fone is found only
        /// if it equals the cleaned text. SalvarFoneComoPadrao stores the raw input, so what it
        /// saves can differ from what this compares against.
        /// </summary>
        public static PessoaFoneVO GetFoneByNumero(IEntityManager em, PessoaVO pessoa, string fone) {
            var numFone = StringUtils.RemoveSpecials(fone);
            var pessoaFone = new PessoaFoneVO();
            pessoaFone = em.GetEntityByCriteria(pessoaFone,
                ExpressionList.New(
                () => pessoaFone.Id,
                () => pessoaFone.Pessoa.Id,
                () => pessoaFone.FoneTipo.Id,
                () => pessoaFone.Fone,
                () => pessoaFone.Padrao),

                DetachedCriteria.New(
                () => pessoaFone.Pessoa.Id == pessoa.Id,
                () => pessoaFone.Fone == numFone));
            return pessoaFone;
        }

        /// <summary>
        /// Wraps the save in an explicit transaction: any exception rolls back and is rethrown.
        /// This way, demoting the old default phone and inserting the new one are committed
        /// together or not at all.
        /// </summary>
        public static PessoaFoneVO SaveFoneComoPadrao(PessoaVO pessoa, string fone) {
            PessoaFoneVO pf = null;
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                try {
                    em.BeginTransaction();
                    pf = SalvarFoneComoPadrao(em, pessoa, fone);
                    em.CommitTransaction();
                } catch {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return pf;
        }

        /// <summary>
        /// Steps: check the cleaned number, find the person's current default phone, demote it,
        /// then insert the new phone as default. If the cleaned number is empty, it returns null
        /// before anything is read or written.
        /// </summary>
        public static PessoaFoneVO SalvarFoneComoPadrao(IEntityManager em, PessoaVO pessoa, string fone) {
            // This emptiness check uses RemoveSimbols, while GetFoneByNumero cleans with
            // RemoveSpecials.
            var onlyNumbers = StringUtils.RemoveSimbols(fone);
            if (StringUtils.IsEmpty(onlyNumbers))
                return null;

            var pessoaFonePadrao = new PessoaFoneVO();
            pessoaFonePadrao = em.GetEntityByCriteria(pessoaFonePadrao,
                ExpressionList.New(
                () => pessoaFonePadrao.Id),

                DetachedCriteria.New(
                () => pessoaFonePadrao.Pessoa.Id == pessoa.Id,
                () => pessoaFonePadrao.Padrao == true));

            // Saving with only the Padrao expression writes just that column of the old default
            // row. Demoting before the insert also keeps the lookup above from finding the new
            // row.
            if (pessoaFonePadrao != null) {
                pessoaFonePadrao.Padrao = false;
                em.Save(pessoaFonePadrao, () => pessoaFonePadrao.Padrao);
            }
            var pessoaFone = new PessoaFoneVO();
            pessoaFone.Pessoa = pessoa;
            // Every phone saved here gets type code 1.
            pessoaFone.FoneTipo = GetFoneTipoByCodigo(1);
            // The raw input is stored, not onlyNumbers.
            pessoaFone.Fone = fone;
            pessoaFone.Padrao = true;
            // Always inserts a new row: an existing row with the same number is not looked up, so
            // saving the same number twice creates two rows.
            em.Save(pessoaFone);

            return pessoaFone;
        }
        #endregion

        #region Views
        public static PessoaVW GetPessoaVW(PessoaVO pessoa, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null) {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                return GetPessoaVW(em, pessoa, expressions);
            }
        }

        /// <summary>
        /// When expressions is null it is passed through unchanged. The view row is matched by its
        /// Id equal to the person's Id.
        /// </summary>
        public static PessoaVW GetPessoaVW(IEntityManager em, PessoaVO pessoa, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null) {
            var pessoaVW = new PessoaVW();
            return em.GetEntityByCriteria(pessoaVW, expressions,
                DetachedCriteria.New(() => pessoaVW.Id == pessoa.Id)
                );
        }
        #endregion
        #region Funções Online
        /// <summary>
        /// Opens and disposes a manager just for this check.
        /// </summary>
        public static bool IsEmpresa(PessoaVO pessoa) {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                return IsEmpresa(em, pessoa);
            }
        }

        public static bool IsEmpresa(IEntityManager em, PessoaVO pessoa) {
            EmpresaVO empresa;
            return IsEmpresa(em, pessoa, out empresa);
        }

        /// <summary>
        /// The out value is cleared first so it is set on every path. A null pessoa returns false
        /// without querying. A company is matched through PessoaJuridica.Pessoa.Id, and only that
        /// id and NomeRazao are loaded.
        /// </summary>
        public static bool IsEmpresa(IEntityManager em, PessoaVO pessoa, out EmpresaVO empresa) {
            empresa = null;
            if (pessoa == null)
                return false;

            var empresaVO = new EmpresaVO();
            empresa = em.GetEntityByCriteria(empresaVO,
                    ExpressionList.New(
                    () => empresaVO.PessoaJuridica.Pessoa.Id,
                    () => empresaVO.PessoaJuridica.Pessoa.NomeRazao),

                    DetachedCriteria.New(() => empresaVO.PessoaJuridica.Pessoa.Id == pessoa.Id)
                    );
            return empresa != null;
        }

        /// <summary>
        /// Same pattern as IsEmpresa, but a supplier links straight to Pessoa, so the filter needs
        /// no PessoaJuridica step.
        /// </summary>
        public static bool IsFornecedor(IEntityManager em, PessoaVO pessoa, out FornecedorVO fornecedor) {
            fornecedor = null;
            if (pessoa == null)
                return false;

            var fornecedorVO = new FornecedorVO();
            fornecedor = em.GetEntityByCriteria(fornecedorVO,
                    ExpressionList.New(
                    () => fornecedorVO.Pessoa.Id,
                    () => fornecedorVO.Pessoa.NomeRazao),

                    DetachedCriteria.New(() => fornecedorVO.Pessoa.Id == pessoa.Id)
                    );
            return fornecedor != null;
        }
        #endregion
    }
}
