/*
 * Bundles a scale file's name and text content, and writes that content into an existing folder.
 * EscreverArquivoBalanca first runs VerificarSePodeEscreverArquivoBalanca on the folder. It then
 * joins the folder with the result's file name and writes the content there.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.IO;
using static PelnoDex.Business.Operacoes.NotaFiscal.NotaFiscalBusiness;

namespace PelnoDex.Business.Operacoes.Estoque
{
    public class ArquivoBalancaResult
    {
        public readonly string Content;
        public readonly string NomeArquivo;

        /// <summary>
        /// The file name comes first and the content second, and both fields are readonly, so a
        /// result cannot be renamed or edited after construction.
        /// </summary>
        public ArquivoBalancaResult(string nomeArquivo, string content) {
            this.Content = content;
            this.NomeArquivo = nomeArquivo;
        }
    }

    public static class BalancaBusiness
    {
        /// <summary>
        /// Throws a plain Exception when the path is empty or when Directory.Exists returns false.
        /// Directory.Exists also returns false when the caller lacks permission, which is why the
        /// message covers both cases.
        /// </summary>
        public static void VerificarSePodeEscreverArquivoBalanca(string folderPath)
        {
            if (StringUtils.IsEmpty(folderPath))
            {
                throw new Exception("O caminho do arquivo não pode ser vazio.");
            }
            if (!Directory.Exists(folderPath)) {
                throw new Exception("O diretório " + folderPath + " não existe ou não tem permissão para ser acessado.");
            }
        }

        public static void EscreverArquivoBalanca(ArquivoBalancaResult arquivoBalancaResult, string folderPath)
        {
            // The check runs before any path is built, so nothing is written for an empty or
            // absent folder.
            VerificarSePodeEscreverArquivoBalanca(folderPath);
            // For example, folder "bal" and name "itens.txt" give "bal/itens.txt", using the
            // platform's separator.
            var path = Path.Combine(folderPath, arquivoBalancaResult.NomeArquivo);
            FileUtils.WriteFileFromString(path, arquivoBalancaResult.Content);
        }
    }
}
