// Stand-in for the OFX parser library: the statement's account, period and transactions, read
// from the tags of an OFX 1.x (SGML, unclosed value tags) or 2.x (XML) file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Veltatec.Ofx
{
    public enum OfxTransactionType
    {
        OTHER,
        CREDIT,
        DEBIT,
        INT,
        DIV,
        FEE,
        SRVCHG,
        DEP,
        ATM,
        POS,
        XFER,
        CHECK,
        PAYMENT,
        CASH,
        DIRECTDEP,
        DIRECTDEBIT,
        REPEATPMT
    }

    public class Account
    {
        public string BankId { get; set; }
        public string BranchId { get; set; }
        public string AccountId { get; set; }
    }

    public class Transaction
    {
        public OfxTransactionType TransType { get; set; }
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public string TransactionId { get; set; }
        public string ReferenceNumber { get; set; }
        public string Memo { get; set; }
    }

    public class OfxDocument
    {
        public Account Account { get; set; }
        public DateTime StatementStart { get; set; }
        public DateTime StatementEnd { get; set; }
        public List<Transaction> Transactions { get; } = new List<Transaction>();
    }

    public static class OfxParserHelper
    {
        private static readonly Regex Tag = new Regex(@"<(/?)([A-Za-z0-9.]+)>([^<]*)");

        /// <summary>
        /// Reads the statement; a stream without an OFX body gives null.
        /// </summary>
        public static OfxDocument ParserFromStream(Stream stream)
        {
            string text;
            using (var reader = new StreamReader(stream, Encoding.GetEncoding("iso-8859-1")))
                text = reader.ReadToEnd();

            int inicio = text.IndexOf("<OFX>", StringComparison.OrdinalIgnoreCase);
            if (inicio < 0)
                return null;

            var document = new OfxDocument();
            Transaction transaction = null;
            bool naConta = false;

            foreach (Match match in Tag.Matches(text.Substring(inicio)))
            {
                string nome = match.Groups[2].Value.ToUpperInvariant();
                string valor = match.Groups[3].Value.Trim();

                if (match.Groups[1].Value == "/")
                {
                    if (nome == "STMTTRN" && transaction != null)
                    {
                        document.Transactions.Add(transaction);
                        transaction = null;
                    }
                    else if (nome == "BANKACCTFROM")
                        naConta = false;
                    continue;
                }

                switch (nome)
                {
                    case "BANKACCTFROM":
                        naConta = true;
                        document.Account = document.Account ?? new Account();
                        break;
                    case "BANKID":
                        if (naConta) document.Account.BankId = valor;
                        break;
                    case "BRANCHID":
                        if (naConta) document.Account.BranchId = valor;
                        break;
                    case "ACCTID":
                        if (naConta) document.Account.AccountId = valor;
                        break;
                    case "DTSTART":
                        document.StatementStart = Data(valor);
                        break;
                    case "DTEND":
                        document.StatementEnd = Data(valor);
                        break;
                    case "STMTTRN":
                        if (transaction != null)
                            document.Transactions.Add(transaction);
                        transaction = new Transaction();
                        break;
                    case "TRNTYPE":
                        if (transaction != null && Enum.TryParse(valor, true, out OfxTransactionType tipo)) transaction.TransType = tipo;
                        break;
                    case "DTPOSTED":
                        if (transaction != null) transaction.Date = Data(valor);
                        break;
                    case "TRNAMT":
                        if (transaction != null) transaction.Amount = decimal.Parse(valor.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture);
                        break;
                    case "FITID":
                        if (transaction != null) transaction.TransactionId = valor;
                        break;
                    case "REFNUM":
                    case "CHECKNUM":
                        if (transaction != null && string.IsNullOrEmpty(transaction.ReferenceNumber)) transaction.ReferenceNumber = valor;
                        break;
                    case "MEMO":
                    case "NAME":
                        if (transaction != null) transaction.Memo = string.IsNullOrEmpty(transaction.Memo) ? valor : transaction.Memo + " " + valor;
                        break;
                }
            }

            if (transaction != null)
                document.Transactions.Add(transaction);

            return document;
        }

        /// <summary>
        /// OFX dates are yyyyMMdd, optionally followed by HHmmss, fractions and a [zone] that is
        /// ignored: the date and time are taken as written.
        /// </summary>
        private static DateTime Data(string valor)
        {
            string digitos = Regex.Match(valor, @"^\d+").Value;
            string formato = digitos.Length >= 14 ? "yyyyMMddHHmmss" : "yyyyMMdd";
            return DateTime.ParseExact(digitos.Substring(0, formato.Length), formato, CultureInfo.InvariantCulture);
        }
    }
}
