/*
 * Declares the system parameter contracts. IParametroVO defines a parameter by key, description,
 * default value, TypeCode, decimal precision, owning menu and display order. IParametroConfigVO
 * pairs a parameter with a string Value, so values of every type are held as strings.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Sistema.Parametros {

    public interface IParametroConfigVO : IEntity, IManagedEntity {
        IParametroVO Parametro { get; set; }
        String Value { get; set; }
    }

    public interface IParametroVO : IEntity, IManagedEntity {
        Double? Id { get; set; }
        /// <summary>
        /// Nullable, so a parameter can have no display order.
        /// </summary>
        int? OrdemExibicao { get; set; }
        MenuVO Menu { get; set; }
        String Descricao { get; set; }
        String Key { get; set; }
        String DefaultValue { get; set; }
        TypeCode TypeCode { get; set; }
        int DecimalPrecision { get; set; }
        String EntityFullName { get; set; }
        bool IsHideCharacters { get; set; }
    }
}
