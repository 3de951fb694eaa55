/*
 * Groups the inputs for one promotion operation as plain settable properties, with no logic or
 * validation, so nothing here checks the values or their consistency.
 */
using System;
using PelnoDex.Business;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Business.Cadastros.Produto
{
    public class PromocaoBusinessArgs
    {
        public TabelaPrecoVO TabelaPreco { get; set; }
        public string PromocaoDescricao { get; set; }
        /// <summary>
        /// Both dates are non-nullable DateTime, so a date that is never assigned reads as
        /// DateTime.MinValue, not null.
        /// </summary>
        public DateTime PromocaoDataEncerramento { get; set; }
        public DateTime PromocaoDataAgendamento { get; set; }
        public UsuarioVO PromocaoUsuarioInicio { get; set; }
        public EmpresaVW OperacaoEmpresa { get; set; }
        public UsuarioVO OperacaoUsuario { get; set; }        
        public String Observacoes { get; set; }
        /// <summary>
        /// Defaults to false when left unset.
        /// </summary>
        public bool IsDuplicar { get; set; }
    }
}
