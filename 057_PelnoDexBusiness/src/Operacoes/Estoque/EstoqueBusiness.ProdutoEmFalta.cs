/*
 * Records that a product packaging was short of stock during an attendance, by filling one
 * shortage record and saving it in a single operation. The attendance, packaging and user are
 * checked first, and the record's company comes from the attendance. Any failure, including those
 * checks, reaches the caller as a new exception whose message is prefixed text plus the original
 * message.
 */
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using System;

namespace PelnoDex.Business.Operacoes.Estoque
{
    public static partial class EstoqueBusiness
    {
        #region Métodos

        /// <summary>
        /// Cliente and vendedor are optional and are stored as null when omitted; estoqueAtual and
        /// quantidade are saved as given, unchecked.
        /// </summary>
        public static void GerarLogProdutoEmFalta(AtendimentoVO atendimento,
                                                  ProdutoEmbalagemVO produtoEmbalagem,
                                                  decimal estoqueAtual,
                                                  decimal quantidade,
                                                  Domain.Entities.Cadastro.Seguranca.UsuarioVO usuario,
                                                  Domain.Entities.Cadastro.Cliente.ClienteVO cliente = null,
                                                  Domain.Entities.Cadastro.Atendimento.VendedorVO vendedor = null)
        {
            try
            {
                ProdutoFaltaEstoqueVO produtoFaltaEstoqueVO = new ProdutoFaltaEstoqueVO();

                // These checks throw inside the try, so the caller gets e.g. "Erro ao gerar Log de
                // produto em falta: Atendimento Nulo".
                if (atendimento == null)
                {
                    throw new Exception("Atendimento Nulo");
                }

                if (produtoEmbalagem == null)
                {
                    throw new Exception("Produto Embalagem Nulo");
                }

                if (usuario == null)
                {
                    throw new Exception("Usuário Nulo");
                }

                produtoFaltaEstoqueVO.Atendimento = atendimento;
                produtoFaltaEstoqueVO.Empresa = atendimento.Empresa;
                produtoFaltaEstoqueVO.ProdutoEmbalagem = produtoEmbalagem;
                produtoFaltaEstoqueVO.Estoque = estoqueAtual;
                produtoFaltaEstoqueVO.Quantidade = quantidade;
                produtoFaltaEstoqueVO.Cliente = cliente;
                produtoFaltaEstoqueVO.Vendedor = vendedor;
                produtoFaltaEstoqueVO.DataHora = DateTime.Now;
                // Data keeps the local date with its time zeroed, beside the full timestamp in
                // DataHora.
                produtoFaltaEstoqueVO.Data = DateTime.Now.Date;
                produtoFaltaEstoqueVO.Usuario = usuario;

                EntityUtils.SaveSingleOperation(produtoFaltaEstoqueVO);
            }
            catch (Exception e)
            {
                throw new Exception("Erro ao gerar Log de produto em falta: " + e.Message);
            }
        }

        #endregion
    }
}
