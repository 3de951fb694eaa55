using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Seguranca
{
    /// <summary>
    /// Maps the user table. Login carries a unique index, so two users can never share a login. The
    /// Ativo, IsLiberaRestrito and IsPodeConfigurarGrids flags are each indexed, so they can be
    /// used to filter users.
    /// </summary>
    [Table(Name = "TbCad_Usuario", Description = "Tabela de Cadastro de Usuário")]
    public class UsuarioVO : PelnoDexEntity
    {
        /// <summary>
        /// Código do usuário
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cUsuario", Header = "Código", Description = "Código do Usuário")]
        public double? Id { get; set; }

        /// <summary>
        /// Nome do usuário
        /// </summary>
        [Column(Name = "Nome", Header = "Nome", Description = "Nome do Usuário", IsNullable = false, Length = 60)]
        public string Nome { get; set; }

        /// <summary>
        /// Login de acesso
        /// </summary>
        [Index(IsUnique = true)]
        [Column(Name = "Login", Header = "Login", Description = "Login do Usuário", IsNullable = false, Length = 60)]
        public string Login { get; set; }

        /// <summary>
        /// Senha de acesso
        /// </summary>
        [Column(Name = "Senha", Header = "Senha", Description = "Senha do Usuário", IsNullable = false, Length = 60)]
        public string Senha { get; set; }

        /// <summary>
        /// Empresa padrão do usuário
        /// </summary>
        [BelongsTo(Name = "cEmpresaPadrao", ForeignKey = "cEmpresa", Description = "Código da Empresa Padrão", IsNullable = true)]
        public EmpresaVO EmpresaPadrao { get; set; }

        /// <summary>
        /// Verifica se o úsuario está Ativo
        /// </summary>
        [Index]
        [Column(Name = "Ativo", Header = "Ativo", Description = "Verifica se o Úsuario está Ativo")]
        public bool Ativo { get; set; }

        /// <summary>
        /// Verifica se é usuário Master
        /// </summary>
        [Column(Name = "Master", Header = "Master", Default = false)]
        public bool Master { get; set; }

        /// <summary>
        /// Avatar do usuário
        /// </summary>
        [Column(Name = "Avatar", Header = "Avatar", Description = "Nome do Avatar", Default = 0)]
        public int Avatar { get; set; }

        /// <summary>
        /// Verifica se o usuário pode visualizar cadastros restritos
        /// </summary>
        [Index]
        [Column(Name = "IsLiberaRestrito", Header = "Libera Cadastros Restritos?", IsNullable = false, Default = false)]
        public bool IsLiberaRestrito { get; set; }

        /// <summary>
        /// Verifica se o usuário pode configurar grids
        /// </summary>
        [Index]
        [Column(Name = "IsPodeConfigurarGrids", Header = "Pode Configurar Grids?", IsNullable = false, Default = false)]
        public bool IsPodeConfigurarGrids { get; set; }
        
        /// <summary>
        /// Conta Google do usuário
        /// </summary>
        [Column(Name = "ContaGoogle", Header = "Conta Google", IsNullable = true, Length = 60)]
        public string ContaGoogle { get; set; }

        /// <summary>
        /// Conta MEGA do usuário
        /// </summary>
        [Column(Name = "ContaMega", Header = "Conta MEGA", IsNullable = true, Length = 60)]
        public string ContaMega { get; set; }

        /// <summary>
        /// Senha da conta MEGA
        /// </summary>
        [Column(Name = "SenhaMega", Header = "Senha MEGA", Description = "Senha da conta do MEGA", IsNullable = true, Length = 60)]
        public string SenhaMega { get; set; }

        /// <summary>
        /// Responsável por retornar e setar o texto padrão quando tem o Expression List configurado no entity
        /// </summary>
        public override string DefaultText
        {
            // If Nome is null, the display text comes from the base entity instead, so it is never
            // simply left blank by this class.
            get { return Nome ?? base.DefaultText; }
        }

        /// <summary>
        /// Lists the members that make up the default text, in order: the code first, then the
        /// name.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The expressions capture this local rather than the members directly, so every
                // lambda reads from this same instance when it is evaluated later.
                var entityInstance = this;
                // The order matters. Swapping Id and Nome changes how the default text is composed
                // wherever these expressions are consumed.
                return  ExpressionList.New(() => entityInstance.Id, () => entityInstance.Nome);
            }
        }

    }
}
