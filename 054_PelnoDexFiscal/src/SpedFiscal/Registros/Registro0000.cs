/*
 * Describes the record that opens the file, "0000", as typed properties. Each property carries a
 * CampoSped attribute that sets its width, its numeric or character kind, whether that width must
 * be filled exactly, and whether it is required. SpedFiscal.WriteRegistro reads these by
 * reflection. It writes REG first, then every attributed property as a delimited field, turning
 * the enum, DateTime and int values into text through the attribute's GetValorFormatado.
 */
using System;
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    [Registro("Abertura do Arquivo Digital e Identificação da Entidade")]
    public class Registro0000 : Registro
    {
        /// <summary>
        /// REG must be set before writing, because the writer keys its per-record counter on REG
        /// and its per-block counter on REG's first character, here "0".
        /// </summary>
        public Registro0000()
        {
            REG = "0000";
        }

        /// <summary>
        /// COD_VER and COD_FIN are enums, so their text comes from the attribute's formatting and
        /// not from this class.
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Descricao = "Código da versão do leiaute conforme a tabela indicada no Ato COTEPE")]
        public VersaoLeiauteFiscal COD_VER { get; set; }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = false, Obrigatorio = true, Descricao = "Código da finalidade do arquivo")]
        public CodFinalidadeFiscal COD_FIN { get; set; }

        /// <summary>
        /// SpedFiscal.DT_INI and DT_FIN read and write these two properties directly, so either
        /// path sets the same value.
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Descricao = "Data inicial das informações contidas no arquivo")]
        public DateTime DT_INI { get; set; }

        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Descricao = "Data final das informações contidas no arquivo")]
        public DateTime DT_FIN { get; set; }

        [CampoSped(Tamanho = 100, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Descricao = "Nome empresarial da entidade")]
        public string NOME { get; set; }

        /// <summary>
        /// CNPJ and CPF are both marked optional, and neither property checks that one of them is
        /// filled.
        /// </summary>
        [CampoSped(Tamanho = 14, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Número de inscrição da entidade no CNPJ")]
        public string CNPJ { get; set; }

        [CampoSped(Tamanho = 11, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Número de inscrição da entidade no CPF")]
        public string CPF { get; set; }

        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = true, Obrigatorio = true, Descricao = "Sigla da unidade da federação da entidade")]
        public string UF { get; set; }

        [CampoSped(Tamanho = 14, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Descricao = "Inscrição Estadual da entidade")]
        public string IE { get; set; }

        [CampoSped(Tamanho = 7, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Descricao = "Código do município do domicílio fiscal da entidade, conforme a tabela IBGE")]
        public int COD_MUN { get; set; }

        /// <summary>
        /// IM is the only field here with no Tamanho.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = false, Descricao = "Inscrição Municipal da entidade")]
        public string IM { get; set; }

        [CampoSped(Tamanho = 9, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = true, Obrigatorio = false, Descricao = "Inscrição da entidade na SUFRAMA")]
        public string SUFRAMA { get; set; }

        /// <summary>
        /// IND_PERFIL is an enum but is marked Caractere, unlike IND_ATIV just below, which is
        /// marked Numerico.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Descricao = "Perfil de apresentação do arquivo fiscal")]
        public PerfilFiscal IND_PERFIL { get; set; }

        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Descricao = "Indicador de tipo de atividade")]
        public AtividadeFiscal IND_ATIV { get; set; }
    }
}
