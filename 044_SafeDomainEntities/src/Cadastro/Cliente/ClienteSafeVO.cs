/*
 * Maps the Clientes table to one client record. It holds fields shared by individuals and
 * companies, employment and family data for individuals, guarantor data, and registration and
 * change fields. Vendedor, Rota and Regiao are BelongsTo links to VendedorVO, ClienteRotaVO and
 * ClienteRegiaoVO; each is nullable and declared with Lazy = false. CidadeAvalista is a second
 * property over the AvalistaCidade column, and DefaultText falls back to the base text when there
 * is no name.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "Clientes", Description = "Tabela de Cadastro de Clientes")]
    public class ClienteSafeVO : SafeEntity
    {
        //Campos Pessoa Física e Pessoa jurídica:
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Required name or company name of up to 120 characters. It also supplies DefaultText.
        /// </summary>
        [Column(Name = "Descricao", Header = "Nome ou Razão", IsNullable = false, Length = 120)]
        public string NomeRazao { get; set; }

        /// <summary>
        /// Inativo and Bloqueado are two independent plain bools, so both are false on a new
        /// instance. Only Bloqueado's column is declared IsNullable = false.
        /// </summary>
        [Column(Name = "Inativo", Header = "Inativo")]
        public bool Inativo { get; set; }

        [Column(Name = "Bloqueado", Header = "Bloqueado?", IsNullable = false)]
        public bool Bloqueado { get; set; }

        [Column(Name = "Sexo", Header = "Sexo do cliente", IsNullable = false, Length = 60)]
        public string Sexo { get; set; }

        /// <summary>
        /// Declared as DateTime?, so an unknown birth date stays null and does not become
        /// DateTime.MinValue.
        /// </summary>
        [Column(Name = "Data Nascimento", Header = "Data de nascimento do cliente", IsNullable = true)]
        public DateTime? NascimentoData { get; set; }

        [Column(Name = "Fantasia", Header = "Apelido ou Fantasia", Length = 60)]
        public string ApelidoFantasia { get; set; }

        /// <summary>
        /// A single column, up to 30 characters, holds either a CPF or a CNPJ. The class does not
        /// check which kind is stored or whether it matches TipoPessoa.
        /// </summary>
        [Column(Name = "Cpf ou Cgc", Header = "CPF ou CNPJ", IsNullable = false, Length = 30)]
        public string CpfCnpj { get; set; }

        [Column(Name = "Rg ou Inscricao Estadual", Header = "RG ou IE", Length = 30)]
        public string RgIe { get; set; }

        [Column(Name = "InscricaoProdutor", Header = "Inscrição Produtor Rural", Length = 30)]
        public string InscricaoProdutor { get; set; }

        [Column(Name = "Endereco", Header = "Endereço", IsNullable = true, Length = 200)]
        public string Endereco { get; set; }

        [Column(Name = "Cep", Header = "CEP do Endereço", IsNullable = true, Length = 30)]
        public string Cep { get; set; }

        [Column(Name = "Bairro", Header = "Bairro do Endereço", IsNullable = true, Length = 30)]
        public string Bairro { get; set; }

        [Column(Name = "Cidade", Header = "Município do Endereço", IsNullable = true, Length = 120)]
        public string Municipio { get; set; }

        /// <summary>
        /// Numeric IBGE municipality code, nullable. It is kept beside the free-text Municipio
        /// name, and nothing here keeps the two in step.
        /// </summary>
        [Column(Name = "CidadeIBGE", Header = "Município IBGE do Endereço", IsNullable = true)]
        public double? IBGECidade { get; set; }

        /// <summary>
        /// Two-letter state abbreviation, matching the column's Length = 2.
        /// </summary>
        [Column(Name = "Estado", Header = "UF do Município", IsNullable = true, Length = 2)]
        public string UF { get; set; }

        [Column(Name = "Fone", Header = "Fone", IsNullable = true, Length = 30)]
        public string Fone   { get; set; }

        [Column(Name = "Celular", Header = "Celular", IsNullable = true, Length = 30)]
        public string Celular { get; set; }

        [Column(Name = "Fax", Header = "Fax", IsNullable = true, Length = 30)]
        public string Fax { get; set; }

        [Column(Name = "Perimetro", Header = "Perimetro", IsNullable = true, Length = 80)]
        public string Perimetro { get; set; }

        [Column(Name = "Email", Header = "Email", IsNullable = true, Length = 300)]
        public string Email { get; set; }

        [Column(Name = "Numero", Header = "Numero", IsNullable = true, Length = 15)]
        public string Numero { get; set; }

        /// <summary>
        /// The three limits are non-nullable decimals, so an unset limit reads as 0. Note that the
        /// property Limite maps the LimiteAtual column, not a column named Limite.
        /// </summary>
        [Column(Name = "LimiteAtual", Header = "Limite")]
        public decimal Limite { get; set; }

        [Column(Name = "LimiteMaxMes", Header = "Limite Máximo Mês")]
        public decimal LimiteMaxMes { get; set; }

        [Column(Name = "LimiteMax", Header = "Limite Máximo")]
        public decimal LimiteMax { get; set; }

        [Column(Name = "Tipo Pessoa", Header = "Tipo Pessoa", Length = 50)]
        public string TipoPessoa { get; set; }

        //Campos Pessoa Física:

        [Column(Name = "Empresa Trabalho", Header = "Empresa da Pessoa", Length = 50)]
        public string EmpresaTrabalho { get; set; }

        /// <summary>
        /// Non-nullable DateTime, unlike the other dates in this class. A new instance therefore
        /// starts at DateTime.MinValue, not null.
        /// </summary>
        [Column(Name = "Admissao_Trabalho", Header = "Data de admição do trabalho")]
        public DateTime DataAdimicaoTrabalho { get; set; }

        [Column(Name = "Endereco Trabalho", Header = "Endereço do trabalho", Length = 50)]
        public string TrabalhoEndereco { get; set; }

        [Column(Name = "Bairro Trabalho", Header = "Bairro do trabalho", Length = 50)]
        public string TrabalhoBairro { get; set; }

        [Column(Name = "Cep Trabalho", Header = "Cep do trabalho", Length = 50)]
        public string TrabalhoCep { get; set; }

        [Column(Name = "Cidade Trabalho", Header = "Cidade do trabalho", Length = 50)]
        public string TrabalhoCidade { get; set; }

        [Column(Name = "Estado Trabalho", Header = "Estado do trabalho", Length = 50)]
        public string TrabalhoEstado { get; set; }

        [Column(Name = "Fone Trabalho", Header = "Fone da Empresa da Pessoa", Length = 50)]
        public string EmpresaFone { get; set; }

        [Column(Name = "Profissao", Header = "Profissao da Pessoa", Length = 50)]
        public string Profissao { get; set; }

        [Column(Name = "Cargo", Header = "Cargo da Pessoa", Length = 50)]
        public string Cargo { get; set; }

        [Column(Name = "Salario", Header = "Salario da Pessoa", Length = 50)]
        public decimal Salario { get; set; }

        /// <summary>
        /// Billing day as a plain int. It is 0 on a new instance, and this class checks no range.
        /// </summary>
        [Column(Name = "DiaFatura", Header = "Dia Fatura")]
        public int    DiaFatura { get; set; }

        [Column(Name = "Renda Extra", Header = "Renda Extra da Pessoa")]
        public decimal RendaExtra { get; set; }

        [Column(Name = "Dependentes 1", Header = "Dependentes da Pessoa", Length = 50)]
        public string Dependente { get; set; }

        [Column(Name = "Filiacao Pai", Header = "Nome do Pai", Length = 60, IsNullable = true)]
        public string FiliacaoPai { get; set; }

        [Column(Name = "Filiacao Mae", Header = "Nome do Mae", Length = 60, IsNullable = true)]
        public string FiliacaoMae { get; set; }

        [Column(Name = "Estado Civil", Header = "Estado civil do Cliente", Length = 60, IsNullable = true)]
        public string EstadoCivil { get; set; }
        
        [Column(Name = "Nome Conjuje", Header = "Nome do conjuge do Cliente", Length = 60, IsNullable = true)]
        public string Conjuge { get; set; }

        /// <summary>
        /// Links to VendedorVO through the Vendedor column, with ForeignKey naming Codigo. Lazy =
        /// false marks the related vendor to be loaded together with the client.
        /// </summary>
        [BelongsTo(Name = "Vendedor", ForeignKey = "Codigo", Header = "Vendedor", IsNullable = true, Lazy = false)]
        public Safe.Domain.Entities.Cadastro.Atendimento.VendedorVO Vendedor { get; set; }

        /// <summary>
        /// Route link, same pattern as Vendedor, resolving to ClienteRotaVO.
        /// </summary>
        [BelongsTo(Name = "Rota", ForeignKey = "Codigo", Header = "Vendedor", IsNullable = true, Lazy = false)]
        public ClienteRotaVO Rota { get; set; }

        /// <summary>
        /// Region link resolving to ClienteRegiaoVO, the Regioes table, and not the VwRegioes view.
        /// </summary>
        [BelongsTo(Name = "Regiao", ForeignKey = "Codigo", Header = "Vendedor", IsNullable = true, Lazy = false)]
        public ClienteRegiaoVO Regiao { get; set; }

        //Campos Avalista:

        [Column(Name = "Nome Avalista", Header = "Nome do Avalista do Cliente", Length = 60, IsNullable = true)]
        public string AvalistaNome { get; set; }

        [Column(Name = "Endereco Avalista", Header = "Endereco do Avalista do Cliente", Length = 60, IsNullable = true)]
        public string AvalistaEndereco { get; set; }

        [Column(Name = "Bairro Avalista", Header = "Bairro do Avalista do Cliente", Length = 60, IsNullable = true)]
        public string AvalistaBairro { get; set; }

        [Column(Name = "Cep Avalista", Header = "Cep do Avalista do Cliente", Length = 60, IsNullable = true)]
        public string AvalistaCep { get; set; }

        /// <summary>
        /// The guarantor's city under another name: it reads and writes AvalistaCidade below, which
        /// maps the "Cidade Avalista" column.
        /// </summary>
        public string CidadeAvalista { get => this.AvalistaCidade; set => this.AvalistaCidade = value; }

        [Column(Name = "Fone Avalista", Header = "Fone do Avalista do Cliente", Length = 60, IsNullable = true)]
        public string AvalistaFone { get; set; }

        [Column(Name = "Rg Avalista", Header = "Rg do Avalista do Cliente", Length = 60, IsNullable = true)]
        public string AvalistaRg { get; set; }

        [Column(Name = "Cpf Avalista", Header = "Cpf do Avalista do Cliente", Length = 60, IsNullable = true)]
        public string AvalistaCpf { get; set; }

        /// <summary>
        /// Only this property carries a Column attribute for the guarantor's city. A value written
        /// through CidadeAvalista therefore lands in this one column.
        /// </summary>
        [Column(Name = "Cidade Avalista", Header = "Cidade do Avalista do Cliente", Length = 60, IsNullable = true)]
        public string AvalistaCidade { get; set; }

        /// <summary>
        /// Nullable, so a guarantor without a known birth date stays null.
        /// </summary>
        [Column(Name = "DataNascAvalista", Header = "data de nascimento do Avalista do Cliente", IsNullable = true)]
        public DateTime? AvalistaNascimento { get; set; }

        [Column(Name = "PaiAvalista", Header = "Pai do Avalista do Cliente", Length = 60, IsNullable = true)]
        public string AvalistaPai { get; set; }

        [Column(Name = "MaeAvalista", Header = "Mãe do Avalista do Cliente", Length = 60, IsNullable = true)]
        public string AvalistaMae { get; set; }

        [Column(Name = "InscMunicipal", Header = "Inscricao Municipal do Cliente", Length = 60, IsNullable = true)]
        public string InscricaoMunicipal { get; set; }

        //Campos de alteração:
        [Column(Name = "DataCad", Header = "Data Cadastro Cliente", IsNullable = true)]
        public DateTime? DataCad { get; set; }

        /// <summary>
        /// DataCad and DataAlteracao are nullable, and nothing in this class sets them.
        /// </summary>
        [Column(Name = "Alt_Data", Header = "Data Alteração Cadastro", IsNullable = true)]
        public DateTime? DataAlteracao { get; set; }

        /// <summary>
        /// Observacao and Historico declare no Length, unlike most string columns here.
        /// </summary>
        [Column(Name= "Observacao", IsNullable = true)]
        public string Observacao { get; set; }

        [Column(Name= "Historico", IsNullable = true)]
        public string Historico { get; set; }

        [Column(Name= "Usuario", IsNullable = true, Length = 50)]
        public string Usuario { get; set; }

        /// <summary>
        /// Returns NomeRazao, or base.DefaultText when NomeRazao is null. An empty string is
        /// returned as is, because ?? only replaces null.
        /// </summary>
        public override string DefaultText
        {
            get => this.NomeRazao ?? base.DefaultText;
        }
    }
}
