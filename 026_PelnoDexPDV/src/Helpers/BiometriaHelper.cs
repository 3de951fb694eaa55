/*
 * Captures one fingerprint through the shared static CIDBio instance, extracts its template and
 * compares it with stored templates to find the matching person. Device calls run on the thread
 * pool via Task.Run. A progress message is reported before each stage. The cancellation token is
 * checked after every await. The device is initialised before the work and terminated in a finally
 * block once initialisation has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ControliD;

namespace PelnoDex.PDV.Helpers
{
    public static class BiometriaHelper
    {
        private static readonly CIDBio idbio = new CIDBio();

        /// <summary>
        /// Keys of fingers are stored templates and values are person ids. Returns the first
        /// matching id in enumeration order, or null when nothing matches or the dictionary is
        /// empty. Throws if initialisation, capture or extraction returns an error code.
        /// </summary>
        public static async Task<double?> VerifyFingers(IDictionary<string, double> fingers, CancellationToken token,
            IProgress<string> progress, int percExact = 80)
        {
            progress.Report("Checando dispositivo");

            var ret = CIDBio.Init();
            // Only SUCCESS passes here, and this check sits outside the try, so a failed Init
            // never reaches Terminate.
            if (ret != RetCode.SUCCESS)
            {
                throw new Exception(CIDBio.GetErrorMessage(ret));
            }

            try
            {
                progress.Report("Capturando imagem");
                var img = await Task.Run(() =>
                {
                    RetCode r = idbio.CaptureImage(out var imageData, out var width, out var height);
                    return new FingerImage {ret = r, imageBuf = imageData, width = width, height = height};
                },
                    token);

                token.ThrowIfCancellationRequested();
                // Capture and extraction treat only negative codes as errors, unlike Init, which
                // requires SUCCESS.
                if ((int) img.ret < 0)
                {
                    throw new Exception(CIDBio.GetErrorMessage(img.ret));
                }

                progress.Report("Extraindo biometria");

                string template1 = null;
                ret = await Task.Run(
                    () => idbio.ExtractTemplateFromImage(img.width, img.height, img.imageBuf,
                        out template1, out var posterior),
                    token);

                token.ThrowIfCancellationRequested();
                if ((int) ret < 0)
                {
                    throw new Exception(CIDBio.GetErrorMessage(ret));
                }

                double? pessoaId = null;
                foreach (var finger in fingers)
                {
                    progress.Report("Combinando biometria");

                    var template2 = finger.Key;
                    var score = 0;
                    // comparação
                    ret = await Task.Run(() => idbio.MatchTemplates(template1, template2, out score), token);
                    token.ThrowIfCancellationRequested();

                    // A failed comparison skips that stored template instead of aborting the whole
                    // search.
                    if ((int) ret < 0)
                        continue;

                    // Integer arithmetic: with the default percExact of 80, 2000 * 80 / 100 =
                    // 1600, so a score of 1600 or more counts as a match.
                    var valExact = 2000 * percExact / 100;
                    var isVerify = score >= valExact;
                    if (isVerify)
                    {
                        pessoaId = finger.Value;
                        break;
                    }
                }

                return pessoaId;
            }
            finally
            {
                // Errors from Terminate are swallowed so they cannot replace the result or an
                // exception already in flight.
                try
                {
                    CIDBio.Terminate();
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
