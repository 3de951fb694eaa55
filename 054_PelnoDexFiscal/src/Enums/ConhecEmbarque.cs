/*
 * Twenty-two members with explicit values 0 to 21 in declaration order, with no gaps. Since none
 * has a Description, text for these members comes from EnumUtils.GetValueAsString.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum ConhecEmbarque {
        AWB = 0,
        MAWB = 1,
        HAWB = 2,
        COMAT = 3,
        RExpressas = 4,
        EtiqREspressas = 5,
        HrExpressas = 6,
        AV7 = 7,
        BL = 8,
        MBL = 9,
        HBL = 10,
        CTR = 11,
        DSIC = 12,
        ComatBL = 13,
        RWB = 14,
        HRWB = 15,
        TifDta = 16,
        CP2 = 17,
        NaoIATA = 18,
        MNaoIATA = 19,
        HNaoIATA = 20,
        COutros = 21
    }
}
