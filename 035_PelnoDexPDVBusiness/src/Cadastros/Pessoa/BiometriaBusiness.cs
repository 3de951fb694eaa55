/*
 * Reads stored fingerprint records and maps each non-empty finger value to its owner's person id,
 * filtered by one person id or by a person type. Each method opens its own entity manager,
 * requests only the finger and person-id columns, and builds the dictionary before the manager is
 * disposed.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Enums;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Business.Cadastros.Pessoa
{
    public static class BiometriaBusiness
    {
        public static IDictionary<string, double> GetFingersByPessoaId(double pessoaId)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                var biometriaVO = new BiometriaVO();

                var expression = ExpressionList.New(
                    () => biometriaVO.Finger,
                    () => biometriaVO.PessoaId);

                var criterias = DetachedCriteria.New(
                    () => biometriaVO.PessoaId == pessoaId);

                var fingers = manager.GetAllArray<BiometriaVO>(biometriaVO, expression, criterias);

                // Rows with a null or empty Finger are dropped first; ToDictionary then throws if
                // two remaining rows share a Finger string, so duplicates fail the call instead of
                // one replacing the other.
                return fingers.Where(x => !string.IsNullOrEmpty(x.Finger)).ToDictionary(item => item.Finger, item => item.PessoaId);
            }
        }

        public static IDictionary<string, double> GetFingersByPessoaTipo(BiometriaPessoaTipoEnum pessoaTipo)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                var biometriaVO = new BiometriaVO();

                var expression = ExpressionList.New(
                    () => biometriaVO.Finger,
                    () => biometriaVO.PessoaId);

                // Unlike the per-person query, this can return many persons, so the dictionary
                // values may differ.
                var criterias = DetachedCriteria.New(
                    () => biometriaVO.PessoaTipo == pessoaTipo);

                var fingers = manager.GetAllArray<BiometriaVO>(biometriaVO, expression, criterias);

                return fingers.Where(x => !string.IsNullOrEmpty(x.Finger)).ToDictionary(item => item.Finger, item => item.PessoaId);
            }
        }
    }
}
