/*
 * Builds the identification (ide) group of an NF-e or NFC-e from the request arguments, as one
 * part of XmlDocumentHelper. CreateIde first maps the arguments to enums and numbers. It then adds
 * the optional fields whose presence depends on the model, the presence type and the emission
 * type. FormatDataHora gives every timestamp the same ISO 8601 form with a time-zone offset.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.Extensions;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Util.Utils;

namespace Veltatec.NFe.Business.Helpers
{
    public static partial class XmlDocumentHelper
    {
        #region Ide

        /// <summary>
        /// The ide group from args.Ide. dhEmi takes DataHoraEmissao, else DataEmissao, else now;
        /// dhSaiEnt only for NF-e; a contingency emission gets dhCont and its justification; the
        /// intermediary indicator goes only with a non-presential operation.
        /// </summary>
        private static ide CreateIde(InfNFeArgs args, TipoAmbiente tpAmb)
        {
            var ideArgs = args.Ide;
            // Model, emission type and presence are resolved first because the later conditions
            // depend on them; an empty TipoEmissao counts as Normal.
            var mod = EnumUtils.GetEnumByValue<ModeloDocumento>(ideArgs.Modelo);
            var tpEmis = string.IsNullOrEmpty(ideArgs.TipoEmissao) ? TipoEmissao.Normal : EnumUtils.GetEnumByValue<TipoEmissao>(ideArgs.TipoEmissao);
            var indPres = EnumUtils.GetEnumByValue<IndicadorPresencaComprador>(ideArgs.IndicaPresencaComprador);

            // Defaults inside the initializer: an empty TipoImpressaoDanfe gives 4 for NFC-e and 1
            // for any other model, and an empty check digit gives 0. NumeroNF goes through
            // Convert.ToInt64, which throws on text that is not a number.
            var ide = new ide
            {
                cUF = EnumUtils.GetEnumByValue<Estado>(ideArgs.Uf),
                natOp = ideArgs.NaturezaOperacao.Format(),
                mod = mod,
                serie = ideArgs.Serie.ToInteger(),
                nNF = Convert.ToInt64(ideArgs.NumeroNF),
                dhEmi = FormatDataHora(ideArgs.DataHoraEmissao ?? ideArgs.DataEmissao ?? DateTime.Now),
                tpNF = ideArgs.TipoOperacao.ToInteger(),
                idDest = EnumUtils.GetEnumByValue<IdentificadorDestinoOperacao>(ideArgs.IndicadorLocalDestinatario),
                cMunFG = ideArgs.Municipio.OnlyNumericChars(),
                tpImp = string.IsNullOrEmpty(ideArgs.TipoImpressaoDanfe) ? (mod == ModeloDocumento.NFCe ? 4 : 1) : ideArgs.TipoImpressaoDanfe.ToInteger(),
                tpEmis = tpEmis,
                cDV = string.IsNullOrEmpty(ideArgs.DigitoVerificadorChave) ? 0 : ideArgs.DigitoVerificadorChave.ToInteger(),
                tpAmb = tpAmb,
                finNFe = ideArgs.FinalidadeEmissao.ToInteger(),
                indFinal = EnumUtils.GetEnumByValue<IndicaConsumidorFinal>(ideArgs.IndicaOperacaoConsumidorFinal),
                indPres = indPres,
                procEmi = ideArgs.ProcessoEmissao.ToInteger(),
                NFref = CreateNFref(ideArgs.NFReferencia)
            };

            if (!string.IsNullOrEmpty(ideArgs.ChaveNFe))
            {
                // cNF is set only when a key is given, to what GetNumeroRandomicoFromChave returns
                // for it; without a key it keeps its default.
                ide.cNF = ideArgs.ChaveNFe.GetNumeroRandomicoFromChave();
            }

            if (mod == ModeloDocumento.NFe && ideArgs.DataHoraSaidaEntrega.HasValue)
            {
                ide.dhSaiEnt = FormatDataHora(ideArgs.DataHoraSaidaEntrega.Value);
            }

            // Any other presence type leaves indIntermed unset; for these four, an empty
            // IndicaIntermediador is written as 0.
            if (indPres.In(IndicadorPresencaComprador.NaoPresencialInternet, IndicadorPresencaComprador.NaoPresencialTeleatendimento,
                    IndicadorPresencaComprador.EntregaDomicilio, IndicadorPresencaComprador.NaoPresencialOutros))
            {
                ide.indIntermed = string.IsNullOrEmpty(ideArgs.IndicaIntermediador) ? 0 : ideArgs.IndicaIntermediador.ToInteger();
            }

            if (tpEmis != TipoEmissao.Normal)
            {
                // A missing contingency time falls back to the current time, and the justification
                // is always the fixed NFE_EMITIDA_EM_CONTINGENCIA_IDE_JUST text.
                ide.dhCont = FormatDataHora(ideArgs.DataHoraContingencia ?? DateTime.Now);
                ide.xJust = NFE_EMITIDA_EM_CONTINGENCIA_IDE_JUST;
            }

            return ide;
        }

        private static string FormatDataHora(DateTime dataHora)
        {
            // The zzz specifier writes the local offset as hours and minutes, such as -03:00,
            // after the date, a literal T and the time to the second.
            return FormaterUtils.FormatDate(dataHora, "yyyy-MM-ddTHH:mm:sszzz");
        }

        #endregion Ide
    }
}
