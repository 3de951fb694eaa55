/*
 * Converts a registered person between an individual record (PessoaFisicaVO) and a legal-entity
 * record (PessoaJuridicaVO) while keeping the same shared PessoaVO. Conversion runs in a fixed
 * order: InverterPessoa loads the person, flips TipoPessoa between "F" and "J", and saves it with
 * a freshly generated CPF or CNPJ. Then the old specific record is deleted and the new one is
 * saved. Conversions are logged separately as ConversaoPessoaVO rows, and PessoaEditada later
 * flags those logs as edited. All writes go through the caller's IEntityManager, and none of these
 * methods begin or commit a transaction.
 */
using System;
using System.Linq;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Operacao.Conversao;
using Veltatec.Base.Validators;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Business.Operacoes.Conversao
{
    public static class ConversaoBusiness
    {
        public static PessoaFisicaVO ConverterPessoaParaPessoaFisica(IEntityManager em, PessoaJuridicaVO pessoaJuridica)
        {
            /// Cria nova PessoaFisica a partir de Pessoa
            PessoaFisicaVO pessoaFisica = new PessoaFisicaVO();
            // The new record points at the same PessoaVO object, so the inversion below changes
            // the person shared by both records.
            pessoaFisica.Pessoa = pessoaJuridica.Pessoa;

            /// Inverter Pessoa
            pessoaFisica.Pessoa.InverterPessoa(em);

            // Every person converted to an individual gets Sexo "M"; any other value must be set
            // by the caller afterwards.
            pessoaFisica.Sexo = "M";

            /// Apaga PessoaJuridica
            em.Delete(pessoaJuridica);

            /// Salva PessoaFisica
            em.Save(pessoaFisica);

            return pessoaFisica;
        }

        public static PessoaJuridicaVO ConverterPessoaParaPessoaJuridica(IEntityManager em, PessoaFisicaVO pessoaFisica)
        {
            /// Cria nova pessoaJuridica a partir de Pessoa
            PessoaJuridicaVO pessoaJuridica = new PessoaJuridicaVO();
            pessoaJuridica.Pessoa = pessoaFisica.Pessoa;

            /// Inverter Pessoa
            pessoaJuridica.Pessoa.InverterPessoa(em);

            // The founding date is set to the moment of conversion.
            pessoaJuridica.DataFundacao = DateTime.Now;

            /// Apaga pessoaFisica
            em.Delete(pessoaFisica);

            /// Salva pessoaJuridica
            em.Save(pessoaJuridica);

            return pessoaJuridica;
        }

        /// <summary>
        /// Any TipoPessoa other than "F", including null, is treated as an individual. Example: "F"
        /// gets a CNPJ and becomes "J", while "J" gets a CPF and becomes "F".
        /// </summary>
        private static PessoaVO InverterPessoa(this PessoaVO pessoa, IEntityManager em)
        {
            pessoa = EntityUtils.FillEntity(pessoa, em);

            if (pessoa.TipoPessoa == "F")
            {
                /// Cria Cnpj para Conversão até obter CNPJ válido e não existente
                do
                {
                    // This loop has no retry limit. Each pass generates a number and, if its check
                    // digits pass validation, queries the database for it.
                    pessoa.CpfCnpj = DocumentoUtils.GerarCnpj();
                }
                while (!ValidarCpfCnpjInverterPessoa(pessoa, em));

                pessoa.TipoPessoa = "J";
                pessoa.DataAlteracao = DateTime.Now;
            }
            else
            {
                /// Cria CPF para Conversão até obter CPF válido e não existente
                do
                {
                    pessoa.CpfCnpj = DocumentoUtils.GerarCpf();
                }
                while (!ValidarCpfCnpjInverterPessoa(pessoa, em));

                pessoa.TipoPessoa = "F";
                pessoa.DataAlteracao = DateTime.Now;
            }

            pessoa.MakeLoaded();
            em.Save(pessoa);

            return pessoa;
        }

        private static bool ValidarCpfCnpjInverterPessoa(PessoaVO pessoa, IEntityManager em)
        {
            // Because && short-circuits, the database lookup runs only for numbers that pass
            // validation.
            return ValidatorHelper.ValidarCnpjCpf(pessoa.CpfCnpj) && !ExisteCpfCnpj(em, pessoa.CpfCnpj);
        }

        /// <summary>
        /// The destino value is stored exactly as given, without any check.
        /// </summary>
        public static void CriarConversaoPessoa(IEntityManager em, UsuarioVO usuario, PessoaVO pessoa, string destino)
        {
            ConversaoPessoaVO conversaoPessoaVO = new ConversaoPessoaVO();
            conversaoPessoaVO.Destino = destino;
            conversaoPessoaVO.Pessoa = pessoa;
            conversaoPessoaVO.DataHoraConversao = DateTime.Now;
            conversaoPessoaVO.UsuarioConversao = usuario;
            em.Save(conversaoPessoaVO);
        }

        private static bool ExisteCpfCnpj(IEntityManager em, String cpfCnpj)
        {
            PessoaVO pessoa = new PessoaVO();

            // Max(1) limits the query to one row, because only the presence of a matching number
            // matters.
            QueryCommand q = QueryCommand.Of(em, pessoa)
                .Select(() => pessoa.CpfCnpj)
                .Where(() => pessoa.CpfCnpj == cpfCnpj)
                .Max(1);

            return q.ToArray().Length > 0;
        }

        /// <summary>
        /// The result is true both when no pending log exists and after marking the logs. It is
        /// false only when an exception is swallowed, and any saves already made are not undone
        /// here.
        /// </summary>
        public static bool PessoaEditada(IEntityManager em, PessoaVO pessoa, UsuarioVO usuario)
        {
            try
            {
                ConversaoPessoaVO conversaoPessoa = new ConversaoPessoaVO();

                ConversaoPessoaVO[] conversaoPessoaVOList = em.GetAllArray<ConversaoPessoaVO>(conversaoPessoa,

                ExpressionList.New
                    (
                        () => conversaoPessoa.Pessoa.Id,
                        () => conversaoPessoa.IsEditado
                    ),
                    DetachedCriteria.New
                    (
                        () => conversaoPessoa.Pessoa.Id == pessoa.Id,
                        () => conversaoPessoa.IsEditado == false
                    )
                );

                if (conversaoPessoaVOList.Length < 1)
                {
                    return true;
                }

                foreach (ConversaoPessoaVO conversaoPessoaI in conversaoPessoaVOList)
                {
                    conversaoPessoaI.IsEditado = true;
                    conversaoPessoaI.DataHoraEdicao = DateTime.Now;
                    conversaoPessoaI.UsuarioEdicao = usuario;

                    // Only the three edit fields are written, so the rest of each log row is left
                    // as stored.
                    em.Save(conversaoPessoaI, () => conversaoPessoaI.IsEditado, () => conversaoPessoaI.DataHoraEdicao, () => conversaoPessoaI.UsuarioEdicao);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
