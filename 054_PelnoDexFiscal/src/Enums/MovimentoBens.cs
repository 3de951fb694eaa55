/*
 * Nine two-letter members with values 0 to 8 and no Description attributes.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum MovimentoBens {
        SI = 0,
        IM = 1,
        IA = 2,
        CI = 3,
        MC = 4,
        BA = 5,
        AT = 6,
        PE = 7,
        OT = 8,
    }
}
