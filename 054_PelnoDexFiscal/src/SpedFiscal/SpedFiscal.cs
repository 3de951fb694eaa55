/*
 * Writes a fiscal text file from ten block objects created in the constructor. CreateFileStream
 * clears two counters and writes the blocks in a fixed order to Pasta + Arquivo. WriteBloco and
 * WriteRegistro walk each block and record by reflection, recursing into child records and record
 * lists and writing one delimited line per record. Every record written updates Contador9900 and
 * ContadorPorBloco, and the closing records of block 9 read their totals from these counters. For
 * that reason block 9 must be written last and within the same run. GetFileStream afterwards
 * reopens the finished file for reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Veltatec.Base.Utils;
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;
using PelnoDex.Fiscal.SpedFiscal.Registros;

namespace PelnoDex.Fiscal.SpedFiscal
{
    public class SpedFiscal
    {
        #region Variáveis
        /// <summary>
        /// Pasta and Arquivo are joined by plain concatenation, so Pasta must end with a path
        /// separator.
        /// </summary>
        public string Pasta { get; set; }
        public string Arquivo { get; set; }
        public string DelimitadorCampo { get; set; }
        public string DelimitadorLinha { get; set; }
        /// <summary>
        /// Maps each REG code to how many records with that code have been written in the current
        /// run, for example "C100" → 12. Both the 9900 list and 9990 are built from it.
        /// </summary>
        public Dictionary<string, int> Contador9900 { get; set; }
        /// <summary>
        /// Maps a block's first-character key to the number of its records written so far,
        /// excluding the block's own closing record.
        /// </summary>
        public Dictionary<string, int> ContadorPorBloco { get; set; }

        /// <summary>
        /// Delegates to Bloco_0.Registro0000, so the value lives only in that record.
        /// </summary>
        public DateTime DT_INI
        {
            get
            {
                return Bloco_0.Registro0000.DT_INI;
            }
            set
            {
                Bloco_0.Registro0000.DT_INI = value;
            }
        }

        public DateTime DT_FIN
        {
            get
            {
                return Bloco_0.Registro0000.DT_FIN;
            }
            set
            {
                Bloco_0.Registro0000.DT_FIN = value;
            }
        }
        #endregion

        #region Blocos

        public SpedFiscal()
        {
            // A field delimiter is written before every field and none after the last one, so a
            // record comes out as "|0000|field|field" followed by "\n".
            DelimitadorLinha = "\n";
            DelimitadorCampo = "|";
            Contador9900 = new Dictionary<string, int>();
            ContadorPorBloco = new Dictionary<string, int>();

            Bloco_0 = new Bloco0();
            Bloco_B = new BlocoB();
            Bloco_C = new BlocoC();
            Bloco_D = new BlocoD();
            Bloco_E = new BlocoE();
            Bloco_G = new BlocoG();
            Bloco_H = new BlocoH();
            Bloco_K = new BlocoK();
            Bloco_1 = new Bloco1();
            Bloco_9 = new Bloco9();
        }

        public Bloco0 Bloco_0 { get; }
        public BlocoB Bloco_B { get; set; }
        public BlocoC Bloco_C { get; set; }
        public BlocoD Bloco_D { get; set; }
        public BlocoE Bloco_E { get; }
        public BlocoG Bloco_G { get; set; }
        public BlocoH Bloco_H { get; }
        public BlocoK Bloco_K { get; }
        public Bloco1 Bloco_1 { get; }
        public Bloco9 Bloco_9 { get; }

        #endregion

        #region Metodos

        public void CreateFileStream()
        {
            // The counters are cleared so that a second call does not add to the totals of a
            // previous file.
            Contador9900.Clear();
            ContadorPorBloco.Clear();
            if (!Directory.Exists(Pasta))
            {
                Directory.CreateDirectory(Pasta);
            }

            // FileMode.Create overwrites any existing file of the same name.
            using (var file = new FileStream(Pasta + Arquivo, FileMode.Create, FileAccess.Write))
            {
                var streamWriter = new StreamWriter(file);

                // Block order matters: every other block must be counted before Bloco_9, whose
                // totals read the counters.
                WriteBloco(streamWriter, Bloco_0);
                WriteBloco(streamWriter, Bloco_B);
                WriteBloco(streamWriter, Bloco_C);
                WriteBloco(streamWriter, Bloco_D);
                WriteBloco(streamWriter, Bloco_E);
                WriteBloco(streamWriter, Bloco_G);
                WriteBloco(streamWriter, Bloco_H);
                WriteBloco(streamWriter, Bloco_K);
                WriteBloco(streamWriter, Bloco_1);
                WriteBloco(streamWriter, Bloco_9);

                // Close flushes the writer's buffered text into the file before the using block
                // disposes it.
                streamWriter.Close();
            }
        }

        /// <summary>
        /// Throws if the file does not exist yet, so call CreateFileStream first. The caller owns
        /// the returned stream and must dispose it.
        /// </summary>
        public Stream GetFileStream()
        {
            var file = new FileStream(Pasta + Arquivo, FileMode.Open, FileAccess.Read);

            return file;
        }

        public void WriteBloco(StreamWriter streamWriter, Bloco bloco)
        {
            if (bloco != null)
            {
                // Every public property of a block must be a Registro subclass, otherwise the
                // write aborts; a null record value is skipped later by WriteRegistro.
                var properties = bloco.GetType().GetProperties();
                foreach (var property in properties)
                {
                    if (property.PropertyType.IsSubclassOf(typeof(Registro)))
                    {
                        var registro = property.GetValue(bloco, null);
                        WriteRegistro(streamWriter, bloco, (Registro)registro);
                    }
                    else
                    {
                        throw new Exception(
                            string.Format("A propriedade [{0}] do Bloco [{1}] tem uma definição inválida.", property.Name,
                                bloco.GetType().Name));
                    }
                }
            }
        }

        public void WriteRegistro(StreamWriter streamWriter, Bloco bloco, Registro registro)
        {
            if (registro != null)
            {
                //Step 1
                //Atualiza contador do registro 9900
                if (Contador9900.ContainsKey(registro.REG))
                {
                    Contador9900[registro.REG]++;
                }
                else
                {
                    Contador9900.Add(registro.REG, 1);
                }

                // The block key is the first character of REG, passed through FormatString, for
                // example 'C' for "C100".
                var regComp = FormaterUtils.FormatString(registro.REG[0]);
                //Passo 3
                //Caso o registro seja de encerramento de bloco atualiza a quantidade de linhas do bloco (Mais 1 do próprio registro)
                //Caso contrário atualiza o contador dos demais registro
                if (!(registro is BlockTotalRecord))
                {
                    if (ContadorPorBloco.ContainsKey(regComp))
                    {
                        ContadorPorBloco[regComp]++;
                    }
                    else
                    {
                        ContadorPorBloco.Add(regComp, 1);
                    }
                }
                else
                {
                    ((BlockTotalRecord)registro).LineCount = ContadorPorBloco[regComp] + 1;
                }

                // Requires the 9900 list to have been written before 9990; for example, 40 written
                // 9900 records give 43.
                if (registro is Registros.Registro9990)
                {
                    ((Registros.Registro9990)registro).QTD_LIN = Contador9900["9900"] + 3;
                }

                // Adds each block's counter plus one per block for its closing record, for example
                // blocks of 5 and 3 records give 6 + 4 = 10.
                if (registro is Registros.Registro9999)
                {
                    var qtd = 0;
                    foreach (var valor in ContadorPorBloco)
                    {
                        qtd += valor.Value + 1;
                    }
                    ((Registros.Registro9999)registro).QTD_LIN = qtd;
                }

                //Passo 4
                //Escreve o registro e seus campos
                var writeLine = false;
                // REG is written first whatever order reflection returns, and the loop below skips
                // it by name.
                var property = registro.GetType().GetProperty("REG");

                //Primeiro escreve o campo referente ao registro CAMPOS
                var attribCampo = (CampoSpedAttribute)property.GetCustomAttributes(typeof(CampoSpedAttribute), true).First();
                WriteCampoSped(streamWriter, bloco, registro, property, attribCampo, property.GetValue(registro, null));

                var properties = registro.GetType().GetProperties();
                foreach (var pro in properties)
                {
                    if (property.Name == pro.Name) continue;

                    // Properties without a CampoSped attribute are not written.
                    var attributes = pro.GetCustomAttributes(typeof(CampoSpedAttribute), true);

                    foreach (CampoSpedAttribute attribute in attributes)
                    {
                        var v = pro.GetValue(registro, null);
                        // Strings and value types (enums, DateTime, int) become fields. Registro
                        // properties and IRegistroList properties become child lines. Any other
                        // class type aborts the write.
                        if (pro.PropertyType == typeof(string))
                        {
                            WriteCampoSped(streamWriter, bloco, registro, pro, attribute, v);
                        }
                        else if (!pro.PropertyType.IsClass)
                        {
                            WriteCampoSped(streamWriter, bloco, registro, pro, attribute, v);
                        }
                        else if (pro.PropertyType.IsSubclassOf(typeof(Registro)))
                        {
                            // The first child ends the parent's line so children start on their
                            // own lines. Each child writes its own line break, so the closing
                            // break below is then skipped.
                            if (!writeLine)
                            {
                                streamWriter.Write(DelimitadorLinha);
                                writeLine = true;
                            }

                            WriteRegistro(streamWriter, bloco, (Registro)v);
                        }
                        else if (pro.PropertyType.GetInterfaces().Any(x => x == typeof(IRegistroList)))
                        {
                            if (!writeLine)
                            {
                                streamWriter.Write(DelimitadorLinha);
                                writeLine = true;
                            }

                            WriteRegistroList(streamWriter, bloco, pro, v);
                        }
                        else
                        {
                            throw new Exception(
                                string.Format("O campo [{0}] do registro [{1}] tem uma definição inválida.", pro.Name,
                                    registro.GetType().Name));
                        }
                    }
                }

                //Quebra uma linha após gerar todos os campos do registro
                if (!writeLine) streamWriter.Write(DelimitadorLinha);
            }
        }

        /// <summary>
        /// Writes the records of a list property. A list of Registro9900 is first rebuilt from the
        /// counters and then written like any other list.
        /// </summary>
        public void WriteRegistroList(StreamWriter streamWriter, Bloco bloco, PropertyInfo property, object registroList)
        {
            if (registroList == null) return;

            var type = property.PropertyType.GetGenericArguments().First();
            if (type == typeof(Registro9900))
            {
                ((dynamic)registroList).Clear();
                // The list is built completely before any entry is written, because WriteRegistro
                // changes Contador9900, which this loop enumerates.
                foreach (var regSped in Contador9900)
                {
                    var registro = new Registro9900();
                    registro.REG_BLC = regSped.Key;
                    registro.QTD_REG_BLC = regSped.Value;
                    ((dynamic)registroList).Add(registro);
                }

                var r = new Registro9900();
                r.REG_BLC = "9990";
                r.QTD_REG_BLC = 1;
                ((dynamic)registroList).Add(r);

                r = new Registro9900();
                r.REG_BLC = "9999";
                r.QTD_REG_BLC = 1;
                ((dynamic)registroList).Add(r);

                r = new Registro9900();
                r.REG_BLC = "9900";
                // The 9900 entries are one per counted code plus the three added here. For
                // example, 30 codes give 33.
                r.QTD_REG_BLC = Contador9900.Count + 3;
                ((dynamic)registroList).Add(r);
            }

            // The list is used through dynamic, so its runtime type must provide Clear, Add and
            // Count. An empty list writes nothing.
            if (((dynamic)registroList).Count > 0)
            {
                foreach (var registro in (System.Collections.IEnumerable)registroList)
                {
                    WriteRegistro(streamWriter, bloco, (Registro)registro);
                }
            }
        }

        public void WriteCampoSped(StreamWriter streamWriter, Bloco bloco, Registro registro, PropertyInfo property,
            CampoSpedAttribute campoSped, object value)
        {
            try
            {
                streamWriter.Write(DelimitadorCampo);
                // The delimiter is already written when formatting runs.
                var texto = campoSped.GetValorFormatado(registro, property, value);
                streamWriter.Write(texto);
            }
            catch (InvalidOperationException e)
            {
                // Only InvalidOperationException is wrapped with the record and block names; other
                // exceptions pass through unchanged.
                throw new InvalidOperationException("Falha ao escrever registro " + registro.GetType().Name + " do bloco " + bloco.GetType().Name + ".", e);
            }

        }

        #endregion

    }

}
