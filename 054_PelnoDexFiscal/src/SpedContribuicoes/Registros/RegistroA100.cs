using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

using System;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    /// <summary>
    /// Registro A100 – DOCUMENTO - NOTA FISCAL DE SERVIÇO
    /// 
    /// Este registro tem por objetivo identificar as notas fiscais relativas à serviço utilizadas 
    /// pelo contribuinte, inclusive quando da emissão de documento eletrônico.
    /// </summary>
    [Registro("DOCUMENTO - NOTA FISCAL DE SERVIÇO")]
    public class RegistroA100 : Registro
    {
        /// <summary>
        /// Each record starts with its identifier already set and its child list already created,
        /// so callers add A170 items straight away and never replace the list, since its setter is
        /// private.
        /// </summary>
        public RegistroA100()
        {
            // REG is the fixed record code written as the first field of the line; the class only
            // stands for A100 while this value is left as it is.
            this.REG = "A100";

            // The A170 list is created here because the property setter is private; without this,
            // adding the first item would throw a null reference.
            this.RegistroA170 = new RegistroList<RegistroA170>();
        }

        /// <summary>
        /// Campo 02 – IND_OPER - Indicador do tipo de operação:
        /// 0 - Serviço Tomado
        /// 1 - Serviço Prestado
        /// </summary> 		
        [CampoSped(Tamanho = 1, PreencherQuantidadeExata = true, Descricao = "Indicador do tipo de operação")]
        public IndicadorOperacaoNotasEspeciais IND_OPER { get; set; }

        /// <summary>
        /// Campo 03 – IND_EMIT – Indicador do emitente do documento fiscal:
        /// 0 - Emissão própria
        /// 1 - Terceiros
        /// </summary>
        [CampoSped(Tamanho = 1, PreencherQuantidadeExata = true, Descricao = "Indicador do emitente do documento fiscal")]
        public IndicadorEmissao IND_EMIT { get; set; }
        
        /// <summary>
        /// Campo 04 - COD_PART – Código do participante (campo 02 do Registro 0150):
        /// Para o prestador do serviço ou tomador do serviço, de acordo com o campo IND_OPER.
        /// Caso o participante seja pessoa física (cliente consumidor), deverá ser gerada uma ID para o cliente e o mesmo deve ser cadastrado no registro 0150.
        /// Para serviços prestados ou tomados de não participantes do arquivo, pode ser gerado o registro 0150 com CNPJ, CPF ou CNPJ+CPF = “000000000000000”.
        /// </summary>
        [CampoSped(Tamanho = 60, Obrigatorio = false, Descricao = "Código do participante (campo 02 do Registro 0150)")]
        public String COD_PART { get; set; }

        /// <summary>
        /// Campo 05 – COD_SIT - Código da situação do documento fiscal, conforme a Tabela 4.1.2
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Código da situação do documento fiscal, conforme a Tabela 4.1.2")]
        public EnumsFiscal.SituacaoDoctoFiscal COD_SIT { get; set; }

        /// <summary>
        /// Campo 06 – SER - Série do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 3, Obrigatorio = false, Descricao = "Série do documento fiscal")]
        public String SER { get; set; }

        /// <summary>
        /// Campo 07 – Subsérie do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 3, Obrigatorio = false, Descricao = "Subsérie do documento fiscal")]
        public String SUB { get; set; }

        /// <summary>
        /// Campo 08 – NUM_DOC - Número do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 9, Tipo = TipoCampo.Numerico, Descricao = "Número do documento fiscal")]
        public String NUM_DOC { get; set; }

        /// <summary>
        /// Campo 09 – CHV_NFSE - Chave da Nota Fiscal de Serviço Eletrônica ou da NFSe
        /// </summary>
        [CampoSped(Obrigatorio = false, Tamanho = 44, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Chave da Nota Fiscal de Serviço Eletrônica ou da NFSe")]
        public String CHV_NFSE { get; set; }

        /// <summary>
        /// Campo 10 – DT_DOC - Data da emissão do documento fiscal
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data da emissão do documento fiscal")]
        public DateTime DT_DOC { get; set; }

        /// <summary>
        /// Campo 11 – DT_EXE_SERV - Data da entrada ou da saída
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Data da entrada ou da saída")]
        public DateTime DT_EXE_SERV { get; set; }
        
        /// <summary>
        /// Campo 12 – VL_DOC - Valor total do documento fiscal
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor total do documento fiscal")]
        public Decimal VL_DOC { get; set; }

        /// <summary>
        /// Campo 13 – IND_PGTO - Indicador do tipo de pagamento:
        /// 0- à vista;
        /// 1- à prazo;
        /// 9- sem pagamento
        /// </summary> 
        [CampoSped(Tamanho = 1, Descricao = "Indicador do tipo de pagamento")]
        public IndicadorPagamentoServico IND_PGTO { get; set; } 

        /// <summary>
        /// Campo 14 – VL_DESC - Valor total do desconto
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor total do desconto")]
        public Decimal VL_DESC { get; set; }

        /// <summary>
        /// Campo 15 – VL_BC_PIS - Valor da base de cálculo do PIS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do PIS")]
        public Decimal VL_BC_PIS { get; set; }

        /// <summary>
        /// Campo 16 – VL_PIS - Valor do PIS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do PIS")]
        public Decimal VL_PIS { get; set; }

        /// <summary>
        /// Campo 17 – VL_BC_COFINS - Valor da base de cálculo do COFINS
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor da base de cálculo do COFINS")]
        public Decimal VL_BC_COFINS { get; set; }

        /// <summary>
        /// Campo 18 – VL_COFINS - Valor do COFINS
        /// </summary> 
        [CampoSped(Tipo = TipoCampo.Numerico, Descricao = "Valor do COFINS")]
        public Decimal VL_COFINS { get; set; }

        /// <summary>
        /// Campo 19 – VL_PIS_RET - Valor do PIS retido na fonte
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor do PIS retido na fonte")]
        public Decimal VL_PIS_RET { get; set; }

        /// <summary>
        /// Campo 20 – VL_COFINS_RET - Valor do COFINS retido na fonte
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor do COFINS retido na fonte")]
        public Decimal VL_COFINS_RET { get; set; }

        /// <summary>
        /// Campo 21 – VL_ISS - Valor do ISS
        /// </summary>
        [CampoSped(Obrigatorio = false, Tipo = TipoCampo.Numerico, Descricao = "Valor do ISS")]
        public Decimal VL_ISS { get; set; }

        #region { Filhos }

        /// <summary>
        /// Nível hierárquico - 3
        /// Ocorrência – 1:N
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroA170> RegistroA170 { get; private set; }

        #endregion
    }
}
