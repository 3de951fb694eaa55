using System;
using PelnoDex.Business.Operacoes.EFD;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Business.Arguments
{
    /// <summary>
    /// Classe contendo os parametros para emissão do Sped Icms
    /// </summary>
    public class SpedIcmsArgs
    {
        /// <summary>
        /// Empresa
        /// </summary>
        public EmpresaVW Empresa { get; set; }

        /// <summary>
        /// Data Inicial
        /// </summary>
        public DateTime DataInicial { get; set; }

        /// <summary>
        /// Data Final
        /// </summary>
        public DateTime DataFinal { get; set; }

        /// <summary>
        /// Tipo Data
        /// </summary>
        public SpedTipoDataEnum TipoData { get; set; }

        /// <summary>
        /// Data de Autorizacao inicial (DataAutorizacaoInicial inclusive)
        /// </summary>
        public DateTime? DataAutorizacaoInicial { get; set; }

        /// <summary>
        /// Data da Autorizacao última (DataAutorizacaoFinal inclusive)
        /// </summary>
        public DateTime? DataAutorizacaoFinal { get; set; }
        /// <summary>
        /// Informar inventário para validação de estoque 
        /// </summary>
        public bool IsInformarInventario { get; set; }
        /// <summary>
        /// Utilizar cálculo unitário na conversão de valores de inventário (Cálculo CDA).
        /// </summary>
        public bool IsEstoqueUnitario { get; set; }
        /// <summary>
        /// Checked para enviar entrada para regularizar os saldos
        /// </summary>
        public bool IsEnviarEntradas { get; set; }
        /// <summary>
        /// Enviar componente de destino [CFOP] do H010 das notas fiscais de venda para o sped
        /// </summary>
        public bool IsInformarCfopECF { get; set; }
        /// <summary>
        /// Ignorar IPI no registro 0200, H010 e C170
        /// </summary>
        public bool IsIgnorarIpi { get; set; }
        /// <summary>
        ///  Ignorar ICMS ST no registro 0200, H010 e C170
        /// </summary>
        public bool IsIgnorarIcmsSt { get; set; }
        /// <summary>
        /// Adicionar IPI ao B02 do registro H010 e ao VL_MERC do C170 nas notas fiscais de entrada
        /// </summary>
        public bool IsAdicionarIpiValorMercadoria { get; set; }
        /// <summary>
        /// Adicionar ICM ST ao B02 do registro H010 e ao VL_MERC do C170 nas notas fiscais de venda
        /// </summary>
        public bool IsAdicionarIcmsStValorMercadoria { get; set; }
        /// <summary>
        /// Adicionar FCP ao B02 do registro H010 e ao VL_MERC do C170 nas notas fiscais de venda
        /// </summary>
        public bool IsAdicionarFcpValorMercadoria { get; set; }        
        /// <summary>
        /// Adicionar FCP ST ao B02 do registro H010 e ao VL_MERC do C170 nas notas fiscais de venda
        /// </summary>
        public bool IsAdicionarFcpStValorMercadoria { get; set; }

        /// <summary>
        /// Data de Inventario
        /// </summary>
        public DateTime? DataInventario { get; set; }

        /// <summary>
        /// Código de finalidade fiscal.
        /// </summary>
        public PelnoDex.Fiscal.EnumsFiscal.CodFinalidadeFiscal CodFinalidade { get; set; }
        /// <summary>
        /// Versão do Leiaute Fiscal.
        /// </summary>
        public PelnoDex.Fiscal.EnumsFiscal.VersaoLeiauteFiscal VersaoLeiaute { get; set; }
        /// <summary>
        /// Preenche informações no registro C170 dos saídas espelho(inclui CST, PIS e COFINS).
        /// </summary>
        public bool IsPreencherC170ParaTodasNFs { get; set; }
        /// <summary>
        /// Preenche informações no registro C140 de acordo com os pagamentos da nota.
        /// </summary>
        public bool IsPreencherC140 { get; set; }
        /// <summary>
        /// Conta contábil ativo para utilizar no lançamento do inventário.
        /// </summary>
        public ContaContabilVO ContaContabilInventario { get; set; }

        /// <summary>
        /// Preenche o campo COD_REC do registro E116
        /// </summary>
        public string CodigoReceitaE116 { get; set; }

        /// <summary>
        /// Determina se deve gerar o bloco H005(Totais do Inventário) especiais ou normais
        /// </summary>
        public bool IsGerarH005Especiais { get; set; }
    }
}
