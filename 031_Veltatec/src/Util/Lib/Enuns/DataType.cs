/*
 * Kinds of data a value can hold, from dates, numbers and currency to text, phone, email and
 * Brazilian document numbers.
 */
using System;

namespace Veltatec.Util.Lib.Enuns
{
	[Serializable]
    public enum DataType
    {
        /// <summary>
        /// Only Default is numbered explicitly; each later member is one more than the one before,
        /// so inserting a member shifts the values after it.
        /// </summary>
        Default = 0,
        Alphabetic,
        AlphaNumeric,
        DateTime,
        Date,
        Time,
        TimeLong,
        Double,
        Currency,
        Number,
        Integer,
        Long,
        Text,
        Phone,
        Cep,
        Cnpj,
        Cpf,
        CnpjCpf,
        Boolean,
        Object,
        Email,
        OnlyNumbers,
        DecimalFlex,
        Enum,
		Special,
		SpecialNumeric,
		IntegerZerado
	}
}
