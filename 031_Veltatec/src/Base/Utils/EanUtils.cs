/*
 * Computes, checks and generates barcode numbers of 8, 12, 13 or 14 digits whose last digit is a
 * mod-10 check digit, and tests their first three digits against a fixed table of accepted values.
 * CalcularDvEan is the shared core: ValidarEan compares its result with the stored last digit, and
 * the generators overwrite the last position with it. When input has no usable length, the
 * generators build a code from a prefix, default 999, plus the padded input. IsEanLength gates
 * validation, the prefix test and the decision to regenerate.
 */
using System;

namespace Veltatec.Base.Utils
{
    public static class EanUtils
    {
        /// <summary>
        /// The last character of the input is taken as the check digit and dropped. The rest is
        /// weighted 3, 1, 3 and so on from the right, so leading zero padding never changes the
        /// result.
        /// </summary>
        public static int CalcularDvEan(string ean)
        {
            var digito = 0;
            var mult = 3;
            var resultado = 0;
            ean = ean.Substring(0, ean.Length - 1);
            for (var i = ean.Length - 1; i >= 0; i--)
            {
                var caracter = ean.Substring(i, 1);
                resultado = resultado + Convert.ToInt32(caracter) * mult;
                // 4 - mult alternates the weight between 3 and 1.
                mult = 4 - mult;
            }
            // Worked example: for 4006381333931 the digits 400638133393 sum to 89 under these
            // weights, remainder 9, so the digit is 1. A remainder of 0 leaves digito at 0 rather
            // than 10.
            var mod = resultado % 10;
            if (mod != 0)
            {
                digito = 10 - mod;
            }
            return digito;
        }

        public static int GetDvEan(string ean)
        {
            // Left padding never changes the final character, so the result is always the input's
            // last digit. A non-digit there makes Convert.ToInt32 throw.
            if (ean.Length == 8 || ean.Length == 12)
            {
                ean = StringUtils.PadLeftZero(ean, 13);
            }
            return Convert.ToInt32(ean.Substring(ean.Length - 1));
        }

        public static bool ValidarEan(string ean)
        {
            // Null or a wrong length is rejected here, before any substring is taken.
            if (!IsEanLength(ean))
            {
                return false;
            }
            if (!StringUtils.HasOnlyNumericChars(ean))
            {
                return false;
            }
            var digitoVerificador = GetDvEan(ean);
            // The whole input goes in with its own check digit still at the end; CalcularDvEan
            // drops that digit itself before summing.
            return digitoVerificador == CalcularDvEan(ean);
        }

        public static string GerarNovoEanValido()
        {
            var dataHoraAtual = DateTime.Now;
            // The rightmost nine characters of the current tick count seed Random, so calls made
            // within the same tick get the same seed and the same value.
            var strDataHoraAtual = FormaterUtils.FormatString(dataHoraAtual.Ticks);
            var n = ConvertibleUtils.ToInteger(StringUtils.Right(strDataHoraAtual, 9));
            var rnd = new Random(n);
            // The random value goes through StrMaxPadLeft with width 9 and '0', and the result
            // goes to the prefix-building overload below.
            var novoEan = StringUtils.StrMaxPadLeft(FormaterUtils.FormatString(rnd.Next()), 9, '0');
            return GerarNovoEanValido(novoEan);
        }

        public static string GerarNovoEanValido(string ean, string prefix = "999")
        {
            string newEan;
            // Lengths 8, 12 and 13 are treated as complete codes and zero-padded to 13. Every
            // other length, 14 included, takes the else branch.
            if (ean.Length == 8 ||
                ean.Length == 12 ||
                ean.Length == 13)
            {
                newEan = StringUtils.PadLeftZero(ean, 13);
            } else
            {
                // The appended 0 reserves the check-digit position, which is overwritten below.
                // The prefix and the padded digits are then cut to 13 characters by StrMax.
                ean += "0";
                newEan = StringUtils.StrMax($"{prefix}{StringUtils.PadLeftZero(ean, 10)}", 13);
            }
            var digitoVerificador = CalcularDvEan(newEan);
            // Positions 0 to 11 are kept and the last is replaced by the computed digit, so any
            // check digit in the input is discarded rather than checked.
            return $"{newEan.Substring(0, 12)}{digitoVerificador}";
        }

        public static bool IsEanLength(string ean)
        {
            // A null input counts as length 0 and is rejected instead of throwing.
            var length = ean?.Length ?? 0;
            return length == 8 || length == 12 || length == 13 || length == 14;
        }

        public static string GerarNovoEanValidoSeTamanhoForInvalido(string ean, string produtoId)
        {
            // Null or empty becomes an empty string, so Trim and RemoveInvalidChars always receive
            // a non-null value. A cleaned value of a bad length is then replaced by a code
            // generated from produtoId.
            if (StringUtils.IsEmpty(ean))
            {
                ean = string.Empty;
            }
            ean = StringUtils.RemoveInvalidChars(ean.Trim());
            if (!IsEanLength(ean))
            {
                ean = GerarNovoEanValido(produtoId);
            }
            // A value of accepted length is returned as it is; its check digit is not verified
            // here.
            return ean;
        }

        public static bool IsPrefixoValido(string ean)
        {
            if (!IsEanLength(ean))
            {
                return false;
            }
            // Only 12-digit codes are padded. 8- and 14-digit codes are read from their own first
            // three digits, so an 8-digit code starting 789 is tested as prefix 789.
            if (ean.Length == 12)
            {
                ean = StringUtils.PadLeftZero(ean, 13);
            }
            // Passing IsEanLength guarantees at least three characters, but they must be digits
            // for Convert.ToInt32 to succeed.
            var prefixEan = Convert.ToInt32(ean.Substring(0, 3));
            // Every check below returns true, so their order does not matter. Listed values and
            // ranges are accepted, and any other value falls through to the final test and gets
            // false. The first six checks together accept 0 to 139, so 140 to 199 are rejected.
            if ((prefixEan >= 0) && (prefixEan <= 19))
            {
                return true;
            }
            if ((prefixEan >= 20) && (prefixEan <= 29))
            {
                return true;
            }
            if ((prefixEan >= 30) && (prefixEan <= 39))
            {
                return true;
            }
            if ((prefixEan >= 40) && (prefixEan <= 49))
            {
                return true;
            }
            if ((prefixEan >= 50) && (prefixEan <= 59))
            {
                return true;
            }
            if ((prefixEan >= 60) && (prefixEan <= 139))
            {
                return true;
            }
            if ((prefixEan >= 200) && (prefixEan <= 299))
            {
                return true;
            }
            // 300 to 380 are accepted, then only 383, 385, 387 and 389. So 381, 382 and 390 to 399
            // return false.
            if ((prefixEan >= 300) && (prefixEan <= 379))
            {
                return true;
            }
            if (prefixEan == 380)
            {
                return true;
            }
            if (prefixEan == 383)
            {
                return true;
            }
            if (prefixEan == 385)
            {
                return true;
            }
            if (prefixEan == 387)
            {
                return true;
            }
            if (prefixEan == 389)
            {
                return true;
            }
            // 400 to 440 pass; 441 to 449 match no check and return false.
            if (prefixEan >= 400 && prefixEan <= 440)
            {
                return true;
            }
            // This combined check also covers 490 to 499, ahead of the single-value checks for 470
            // to 489 that follow.
            if (prefixEan >= 450 && prefixEan <= 459 || prefixEan >= 490 && prefixEan <= 499)
            {
                return true;
            }
            if ((prefixEan >= 460) && (prefixEan <= 469))
            {
                return true;
            }
            // From 470 to 489 each value is tested on its own. 472 and 473 are the only values in
            // that span not listed, so they are rejected.
            if (prefixEan == 470)
            {
                return true;
            }
            if (prefixEan == 471)
            {
                return true;
            }
            if (prefixEan == 474)
            {
                return true;
            }
            if (prefixEan == 475)
            {
                return true;
            }
            if (prefixEan == 476)
            {
                return true;
            }
            if (prefixEan == 477)
            {
                return true;
            }
            if (prefixEan == 478)
            {
                return true;
            }
            if (prefixEan == 479)
            {
                return true;
            }
            if (prefixEan == 480)
            {
                return true;
            }
            if (prefixEan == 481)
            {
                return true;
            }
            if (prefixEan == 482)
            {
                return true;
            }
            if (prefixEan == 483)
            {
                return true;
            }
            if (prefixEan == 484)
            {
                return true;
            }
            if (prefixEan == 485)
            {
                return true;
            }
            if (prefixEan == 486)
            {
                return true;
            }
            if (prefixEan == 487)
            {
                return true;
            }
            if (prefixEan == 488)
            {
                return true;
            }
            if (prefixEan == 489)
            {
                return true;
            }
            // 500 to 509 pass and 510 to 519 are rejected. Between 520 and 549 only 520, 521, 528
            // to 531, 535, 539 and 540 to 549 are accepted.
            if ((prefixEan >= 500) && (prefixEan <= 509))
            {
                return true;
            }
            if ((prefixEan >= 520) && (prefixEan <= 521))
            {
                return true;
            }
            if (prefixEan == 528)
            {
                return true;
            }
            if (prefixEan == 529)
            {
                return true;
            }
            if (prefixEan == 530)
            {
                return true;
            }
            if (prefixEan == 531)
            {
                return true;
            }
            if (prefixEan == 535)
            {
                return true;
            }
            if (prefixEan == 539)
            {
                return true;
            }
            if ((prefixEan >= 540) && (prefixEan <= 549))
            {
                return true;
            }
            // Between 550 and 599 only 560, 569, 570 to 579, 590, 594 and 599 pass, so 580, for
            // example, returns false.
            if (prefixEan == 560)
            {
                return true;
            }
            if (prefixEan == 569)
            {
                return true;
            }
            if ((prefixEan >= 570) && (prefixEan <= 579))
            {
                return true;
            }
            if (prefixEan == 590)
            {
                return true;
            }
            if (prefixEan == 594)
            {
                return true;
            }
            if (prefixEan == 599)
            {
                return true;
            }
            // Between 600 and 629 the gaps are 602, 605 to 607, 610, 614 and 617. 630 to 639 and
            // 650 to 689 are rejected as well.
            if ((prefixEan >= 600) && (prefixEan <= 601))
            {
                return true;
            }
            if (prefixEan == 603)
            {
                return true;
            }
            if (prefixEan == 604)
            {
                return true;
            }
            if (prefixEan == 608)
            {
                return true;
            }
            if (prefixEan == 609)
            {
                return true;
            }
            if (prefixEan == 611)
            {
                return true;
            }
            if (prefixEan == 612)
            {
                return true;
            }
            if (prefixEan == 613)
            {
                return true;
            }
            if (prefixEan == 615)
            {
                return true;
            }
            if (prefixEan == 616)
            {
                return true;
            }
            if (prefixEan == 618)
            {
                return true;
            }
            if (prefixEan == 619)
            {
                return true;
            }
            if (prefixEan == 620)
            {
                return true;
            }
            if (prefixEan == 621)
            {
                return true;
            }
            if (prefixEan == 622)
            {
                return true;
            }
            if (prefixEan == 623)
            {
                return true;
            }
            if (prefixEan == 624)
            {
                return true;
            }
            if (prefixEan == 625)
            {
                return true;
            }
            if (prefixEan == 626)
            {
                return true;
            }
            if (prefixEan == 627)
            {
                return true;
            }
            if (prefixEan == 628)
            {
                return true;
            }
            if (prefixEan == 629)
            {
                return true;
            }
            if ((prefixEan >= 640) && (prefixEan <= 649))
            {
                return true;
            }
            if ((prefixEan >= 690) && (prefixEan <= 699))
            {
                return true;
            }
            // 700 to 709 pass and 710 to 728 are rejected. Then 729 to 746 pass and 747 to 749
            // fail.
            if ((prefixEan >= 700) && (prefixEan <= 709))
            {
                return true;
            }
            if (prefixEan == 729)
            {
                return true;
            }
            if ((prefixEan >= 730) && (prefixEan <= 739))
            {
                return true;
            }
            if (prefixEan == 740)
            {
                return true;
            }
            if (prefixEan == 741)
            {
                return true;
            }
            if (prefixEan == 742)
            {
                return true;
            }
            if (prefixEan == 743)
            {
                return true;
            }
            if (prefixEan == 744)
            {
                return true;
            }
            if (prefixEan == 745)
            {
                return true;
            }
            if (prefixEan == 746)
            {
                return true;
            }
            // From 750 to 799 the accepted values are 750, 754, 755, 759, 760 to 771, 773, 775,
            // 777 to 780, 784, 786, 789 and 790.
            if (prefixEan == 750)
            {
                return true;
            }
            if ((prefixEan >= 754) && (prefixEan <= 755))
            {
                return true;
            }
            if (prefixEan == 759)
            {
                return true;
            }
            if ((prefixEan >= 760) && (prefixEan <= 769))
            {
                return true;
            }
            if ((prefixEan >= 770) && (prefixEan <= 771))
            {
                return true;
            }
            if (prefixEan == 773)
            {
                return true;
            }
            if (prefixEan == 775)
            {
                return true;
            }
            if (prefixEan == 777)
            {
                return true;
            }
            if ((prefixEan >= 778) && (prefixEan <= 779))
            {
                return true;
            }
            if (prefixEan == 780)
            {
                return true;
            }
            if (prefixEan == 784)
            {
                return true;
            }
            if (prefixEan == 786)
            {
                return true;
            }
            if ((prefixEan >= 789) && (prefixEan <= 790))
            {
                return true;
            }
            // 800 to 850 are accepted. Above that only scattered values up to 899 pass, such as
            // 858 to 860 and 867 to 880.
            if ((prefixEan >= 800) && (prefixEan <= 839))
            {
                return true;
            }
            if ((prefixEan >= 840) && (prefixEan <= 849))
            {
                return true;
            }
            if (prefixEan == 850)
            {
                return true;
            }
            if (prefixEan == 858)
            {
                return true;
            }
            if (prefixEan == 859)
            {
                return true;
            }
            if (prefixEan == 860)
            {
                return true;
            }
            if (prefixEan == 865)
            {
                return true;
            }
            if (prefixEan == 867)
            {
                return true;
            }
            if ((prefixEan >= 868) && (prefixEan <= 869))
            {
                return true;
            }
            if ((prefixEan >= 870) && (prefixEan <= 879))
            {
                return true;
            }
            if (prefixEan == 880)
            {
                return true;
            }
            if (prefixEan == 884)
            {
                return true;
            }
            if (prefixEan == 885)
            {
                return true;
            }
            if (prefixEan == 888)
            {
                return true;
            }
            if (prefixEan == 890)
            {
                return true;
            }
            if (prefixEan == 893)
            {
                return true;
            }
            if (prefixEan == 896)
            {
                return true;
            }
            if (prefixEan == 899)
            {
                return true;
            }
            // 900 to 919 and 930 to 951 pass, so 920 to 929 fail. Above 951 only 955, 958, 960 to
            // 969, 977 to 984 and 990 to 999 are accepted.
            if ((prefixEan >= 900) && (prefixEan <= 919))
            {
                return true;
            }
            if ((prefixEan >= 930) && (prefixEan <= 939))
            {
                return true;
            }
            if ((prefixEan >= 940) && (prefixEan <= 949))
            {
                return true;
            }
            if (prefixEan == 950)
            {
                return true;
            }
            if (prefixEan == 951)
            {
                return true;
            }
            if (prefixEan == 955)
            {
                return true;
            }
            if (prefixEan == 958)
            {
                return true;
            }
            if ((prefixEan >= 960) && (prefixEan <= 969))
            {
                return true;
            }
            if (prefixEan == 977)
            {
                return true;
            }
            if ((prefixEan >= 978) && (prefixEan <= 979))
            {
                return true;
            }
            if (prefixEan == 980)
            {
                return true;
            }
            if ((prefixEan >= 981) && (prefixEan <= 984))
            {
                return true;
            }
            return (prefixEan >= 990) && (prefixEan <= 999);
        }
    }
}
