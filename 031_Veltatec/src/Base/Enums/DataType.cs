using System;

namespace Veltatec.Base.Enums
{
    /// <summary>
    /// Serialized data keeps the numeric values, so inserting or reordering members changes what
    /// stored values mean.
    /// </summary>
    [Serializable]
    public enum DataType
    {
        Default,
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
