/*
 * Maps one row of the TbCad_OrdemServicoCampo table, which holds up to fifteen numbered,
 * configurable service-order field slots for a company. Each slot is the same group of five
 * properties: a description of at most 60 characters, a nullable type from
 * OrdemServicoCampoTipoEnum, and active, required and search flags. The class holds data only:
 * there is no logic or validation here, and the attributes carry the table, column, key and index
 * settings. Code that reads the slots must address each one by property name, because no
 * collection or index ties the fifteen groups together.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Atendimento;

namespace PelnoDex.Domain.Entities.Cadastro.OrdemServico
{
    /// <summary>
    /// Names the table and describes its purpose; each property below maps to the column named in
    /// its Column attribute, so renaming a property in C# does not rename the column.
    /// </summary>
    [Table(Name = "TbCad_OrdemServicoCampo", Description = "Tabela de campos de ordem de serviço")]
    public class OrdemServicoCampoVO : PelnoDexEntity
    {
        /// <summary>
        /// Empresa is the only key part declared in this class, and it is marked not nullable, so a
        /// row cannot be keyed without a company. The foreign key column cEmpresa links the row to
        /// EmpresaVO.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        #region Campos do Atendimento

        #region Campo 1

        /// <summary>
        /// Slot 1 label. It is nullable and capped at 60 characters, so a slot may have no label at
        /// all, and text longer than 60 characters does not fit the declared column length.
        /// </summary>
        [Column(Name = "DescricaoCampo1", Header = "Descrição do Campo 1", Description = "Descrição do Campo 1", IsNullable = true, Length = 60)]
        public string DescricaoCampo1 { get; set; }

        /// <summary>
        /// Null means no type has been chosen for the slot, because the enum is wrapped in
        /// Nullable. This column carries [Index] like the three flags, while the description column
        /// does not.
        /// </summary>
        [Index]
        [Column(Name = "TipoCampo1", Header = "Tipo do Campo 1", Description = "Tipo do Campo 1", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo1 { get; set; }

        /// <summary>
        /// Active flag for slot 1. A C# bool starts as false on a new instance, which matches the
        /// declared column Default of false, so a freshly created slot is inactive until set.
        /// </summary>
        [Index]
        [Column(Name = "AtivoCampo1", Header = "Campo 1 Ativo?", Description = "Campo 1 Ativo?", Default = false)]
        public bool AtivoCampo1 { get; set; }

        /// <summary>
        /// Required flag for slot 1. It is stored independently of AtivoCampo1, so nothing in this
        /// class prevents a slot that is required but inactive.
        /// </summary>
        [Index]
        [Column(Name = "IsObrigatorioCampo1", Header = "Campo 1 Obrigatório?", Description = "Campo 1 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo1 { get; set; }

        /// <summary>
        /// Search flag for slot 1. It is declared with the same Default = false and [Index] as the
        /// other two flags.
        /// </summary>
        [Index]
        [Column(Name = "IsSearchCampo1", Header = "Campo 1 Busca?", Description = "Campo 1 Busca?", Default = false)]
        public bool IsSearchCampo1 { get; set; }
        #endregion

        #region Campo 2

        /// <summary>
        /// Slot 2 repeats slot 1's shape exactly: a nullable 60-character description, a nullable
        /// type and three flags that default to false.
        /// </summary>
        [Column(Name = "DescricaoCampo2", Header = "Descrição do Campo 2", Description = "Descrição do Campo 2", IsNullable = true, Length = 60)]
        public string DescricaoCampo2 { get; set; }

        [Index]
        [Column(Name = "TipoCampo2", Header = "Tipo do Campo2", Description = "Tipo do Campo 2", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo2 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo2", Header = "Campo 2 Ativo?", Description = "Campo 2 Ativo?", Default = false)]
        public bool AtivoCampo2 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo2", Header = "Campo 2 Obrigatório?", Description = "Campo 2 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo2 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo2", Header = "Campo 2 Busca?", Description = "Campo 2 Busca?", Default = false)]
        public bool IsSearchCampo2 { get; set; }

        #endregion

        #region Campo 3

        /// <summary>
        /// Slot 3 follows the same five-column pattern, and its columns are named by appending the
        /// slot number to the same prefixes.
        /// </summary>
        [Column(Name = "DescricaoCampo3", Header = "Descrição do Campo 3", Description = "Descrição do Campo 3", IsNullable = true, Length = 60)]
        public string DescricaoCampo3 { get; set; }

        [Index]
        [Column(Name = "TipoCampo3", Header = "Tipo do Campo 3", Description = "Tipo do Campo 3", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo3 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo3", Header = "Campo 3 Ativo?", Description = "Campo 3 Ativo?", Default = false)]
        public bool AtivoCampo3 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo3", Header = "Campo 3 Obrigatório?", Description = "Campo 3 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo3 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo3", Header = "Campo 3 Busca?", Description = "Campo 3 Busca?", Default = false)]
        public bool IsSearchCampo3 { get; set; }


        #endregion

        #region Campo 4

        /// <summary>
        /// Slot 4. Any change to one slot's shape, such as the description length, has to be
        /// repeated by hand in all fifteen regions, because each slot is declared separately.
        /// </summary>
        [Column(Name = "DescricaoCampo4", Header = "Descrição do Campo 4", Description = "Descrição do Campo 4", IsNullable = true, Length = 60)]
        public string DescricaoCampo4 { get; set; }

        [Index]
        [Column(Name = "TipoCampo4", Header = "Tipo do Campo 4", Description = "Tipo do Campo 4", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo4 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo4", Header = "Campo 4 Ativo?", Description = "Campo 4 Ativo?", Default = false)]
        public bool AtivoCampo4 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo4", Header = "Campo 4 Obrigatório?", Description = "Campo 4 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo4 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo4", Header = "Campo 4 Busca?", Description = "Campo 4 Busca?", Default = false)]
        public bool IsSearchCampo4 { get; set; }

        #endregion

        #region Campo 5

        /// <summary>
        /// Slot 5, with the same nullable description and type and three non-null flags.
        /// </summary>
        [Column(Name = "DescricaoCampo5", Header = "Descrição do Campo 5", Description = "Descrição do Campo 5", IsNullable = true, Length = 60)]
        public string DescricaoCampo5 { get; set; }

        [Index]
        [Column(Name = "TipoCampo5", Header = "Tipo do Campo 5", Description = "Tipo do Campo 5", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo5 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo5", Header = "Campo 5 Ativo?", Description = "Campo 5 Ativo?", Default = false)]
        public bool AtivoCampo5 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo5", Header = "Campo 5 Obrigatório?", Description = "Campo 5 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo5 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo5", Header = "Campo 5 Busca?", Description = "Campo 5 Busca?", Default = false)]
        public bool IsSearchCampo5 { get; set; }

        #endregion

        #region Campo 6

        /// <summary>
        /// Slot 6. The column names follow the pattern prefix plus slot number, for example
        /// IsObrigatorioCampo6, and they must stay unique within the table.
        /// </summary>
        [Column(Name = "DescricaoCampo6", Header = "Descrição do Campo 6", Description = "Descrição do Campo 6", IsNullable = true, Length = 60)]
        public string DescricaoCampo6 { get; set; }

        [Index]
        [Column(Name = "TipoCampo6", Header = "Tipo do Campo 6", Description = "Tipo do Campo 6", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo6 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo6", Header = "Campo 6 Ativo?", Description = "Campo 6 Ativo?", Default = false)]
        public bool AtivoCampo6 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo6", Header = "Campo 6 Obrigatório?", Description = "Campo 6 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo6 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo6", Header = "Campo 6 Busca?", Description = "Campo 6 Busca?", Default = false)]
        public bool IsSearchCampo6 { get; set; }

        #endregion

        #region Campo 7

        /// <summary>
        /// Slot 7, declared identically to the other slots.
        /// </summary>
        [Column(Name = "DescricaoCampo7", Header = "Descrição do Campo 7", Description = "Descrição do Campo 7", IsNullable = true, Length = 60)]
        public string DescricaoCampo7 { get; set; }

        [Index]
        [Column(Name = "TipoCampo7", Header = "Tipo do Campo 7", Description = "Tipo do Campo 7", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo7 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo7", Header = "Campo 7 Ativo?", Description = "Campo 7 Ativo?", Default = false)]
        public bool AtivoCampo7 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo7", Header = "Campo 7 Obrigatório?", Description = "Campo 7 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo7 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo7", Header = "Campo 7 Busca?", Description = "Campo 7 Busca?", Default = false)]
        public bool IsSearchCampo7 { get; set; }


        #endregion

        #region Campo 8

        /// <summary>
        /// Slot 8. An unconfigured slot has a null description and a null type, with all three
        /// flags false.
        /// </summary>
        [Column(Name = "DescricaoCampo8", Header = "Descrição do Campo 8", Description = "Descrição do Campo 8", IsNullable = true, Length = 60)]
        public string DescricaoCampo8 { get; set; }

        [Index]
        [Column(Name = "TipoCampo8", Header = "Tipo do Campo 8", Description = "Tipo do Campo 8", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo8 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo8", Header = "Campo 8 Ativo?", Description = "Campo 8 Ativo?", Default = false)]
        public bool AtivoCampo8 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo8", Header = "Campo 8 Obrigatório?", Description = "Campo 8 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo8 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo8", Header = "Campo 8 Busca?", Description = "Campo 8 Busca?", Default = false)]
        public bool IsSearchCampo8 { get; set; }

        #endregion

        #region Campo 9

        /// <summary>
        /// Slot 9, with the same shape and defaults as slot 1.
        /// </summary>
        [Column(Name = "DescricaoCampo9", Header = "Descrição do Campo 9", Description = "Descrição do Campo 9", IsNullable = true, Length = 60)]
        public string DescricaoCampo9 { get; set; }

        [Index]
        [Column(Name = "TipoCampo9", Header = "Tipo do Campo 9", Description = "Tipo do Campo 9", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo9 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo9", Header = "Campo 9 Ativo?", Description = "Campo 9 Ativo?", Default = false)]
        public bool AtivoCampo9 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo9", Header = "Campo 9 Obrigatório?", Description = "Campo 9 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo9 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo9", Header = "Campo 9 Busca?", Description = "Campo 9 Busca?", Default = false)]
        public bool IsSearchCampo9 { get; set; }

        #endregion

        #region Campo 10

        /// <summary>
        /// Slot 10. Two-digit slot numbers simply extend the column names, for example
        /// DescricaoCampo10.
        /// </summary>
        [Column(Name = "DescricaoCampo10", Header = "Descrição do Campo 10", Description = "Descrição do Campo 10", IsNullable = true, Length = 60)]
        public string DescricaoCampo10 { get; set; }

        [Index]
        [Column(Name = "TipoCampo10", Header = "Tipo do Campo 10", Description = "Tipo do Campo 10", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo10 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo10", Header = "Campo 10 Ativo?", Description = "Campo 10 Ativo?", Default = false)]
        public bool AtivoCampo10 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo10", Header = "Campo 10 Obrigatório?", Description = "Campo 10 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo10 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo10", Header = "Campo 10 Busca?", Description = "Campo 10 Busca?", Default = false)]
        public bool IsSearchCampo10 { get; set; }

        #endregion

        #region Campo 11

        /// <summary>
        /// Slot 11, declared identically to the other slots.
        /// </summary>
        [Column(Name = "DescricaoCampo11", Header = "Descrição do Campo 11", Description = "Descrição do Campo 11", IsNullable = true, Length = 60)]
        public string DescricaoCampo11 { get; set; }

        [Index]
        [Column(Name = "TipoCampo11", Header = "Tipo do Campo 11", Description = "Tipo do Campo 11", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo11 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo11", Header = "Campo 11 Ativo?", Description = "Campo 11 Ativo?", Default = false)]
        public bool AtivoCampo11 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo11", Header = "Campo 11 Obrigatório?", Description = "Campo 11 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo11 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo11", Header = "Campo 11 Busca?", Description = "Campo 11 Busca?", Default = false)]
        public bool IsSearchCampo11 { get; set; }


        #endregion

        #region Campo 12

        /// <summary>
        /// Slot 12, with a nullable 60-character description, a nullable type and three
        /// false-by-default flags.
        /// </summary>
        [Column(Name = "DescricaoCampo12", Header = "Descrição do Campo 12", Description = "Descrição do Campo 12", IsNullable = true, Length = 60)]
        public string DescricaoCampo12 { get; set; }

        [Index]
        [Column(Name = "TipoCampo12", Header = "Tipo do Campo 12", Description = "Tipo do Campo 12", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo12 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo12", Header = "Campo 12 Ativo?", Description = "Campo 12 Ativo?", Default = false)]
        public bool AtivoCampo12 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo12", Header = "Campo 12 Obrigatório?", Description = "Campo 12 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo12 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo12", Header = "Campo 12 Busca?", Description = "Campo 12 Busca?", Default = false)]
        public bool IsSearchCampo12 { get; set; }

        #endregion

        #region Campo 13

        /// <summary>
        /// Slot 13, same five-column pattern.
        /// </summary>
        [Column(Name = "DescricaoCampo13", Header = "Descrição do Campo 13", Description = "Descrição do Campo 13", IsNullable = true, Length = 60)]
        public string DescricaoCampo13 { get; set; }

        [Index]
        [Column(Name = "TipoCampo13", Header = "Tipo do Campo 13", Description = "Tipo do Campo 13", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo13 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo13", Header = "Campo 13 Ativo?", Description = "Campo 13 Ativo?", Default = false)]
        public bool AtivoCampo13 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo13", Header = "Campo 13 Obrigatório?", Description = "Campo 13 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo13 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo13", Header = "Campo 13 Busca?", Description = "Campo 13 Busca?", Default = false)]
        public bool IsSearchCampo13 { get; set; }


        #endregion

        #region Campo 14

        /// <summary>
        /// Slot 14, same five-column pattern.
        /// </summary>
        [Column(Name = "DescricaoCampo14", Header = "Descrição do Campo 14", Description = "Descrição do Campo 14", IsNullable = true, Length = 60)]
        public string DescricaoCampo14 { get; set; }

        [Index]
        [Column(Name = "TipoCampo14", Header = "Tipo do Campo 14", Description = "Tipo do Campo 14", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo14 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo14", Header = "Campo 14 Ativo?", Description = "Campo 14 Ativo?", Default = false)]
        public bool AtivoCampo14 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo14", Header = "Campo 14 Obrigatório?", Description = "Campo 14 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo14 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo14", Header = "Campo 14 Busca?", Description = "Campo 14 Busca?", Default = false)]
        public bool IsSearchCampo14 { get; set; }


        #endregion

        #region Campo 15

        /// <summary>
        /// Slot 15 is the last slot. Adding a sixteenth would mean declaring five new properties
        /// and their matching columns.
        /// </summary>
        [Column(Name = "DescricaoCampo15", Header = "Descrição do Campo 15", Description = "Descrição do Campo 15", IsNullable = true, Length = 60)]
        public string DescricaoCampo15 { get; set; }

        [Index]
        [Column(Name = "TipoCampo15", Header = "Tipo do Campo 15", Description = "Tipo do Campo 15", IsNullable = true)]
        public OrdemServicoCampoTipoEnum? TipoCampo15 { get; set; }

        [Index]
        [Column(Name = "AtivoCampo15", Header = "Campo 15 Ativo?", Description = "Campo 15 Ativo?", Default = false)]
        public bool AtivoCampo15 { get; set; }

        [Index]
        [Column(Name = "IsObrigatorioCampo15", Header = "Campo 15 Obrigatório?", Description = "Campo 15 Obrigatório?", Default = false)]
        public bool IsObrigatorioCampo15 { get; set; }

        [Index]
        [Column(Name = "IsSearchCampo15", Header = "Campo 15 Busca?", Description = "Campo 15 Busca?", Default = false)]
        public bool IsSearchCampo15 { get; set; }

        #endregion

        #endregion
    }
}
