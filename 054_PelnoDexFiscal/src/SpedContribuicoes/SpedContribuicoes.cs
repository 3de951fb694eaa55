/*
 * Writes a delimited text file from eight block objects by reflecting over their record
 * properties. SalvarArquivo, or the identical CreateFileStream, resets the counters and walks the
 * blocks in a fixed order. WriteBloco hands each record property to WriteRegistro, which counts
 * the record, fills in totals on closing records and writes its fields through WriteCampoSped. It
 * then recurses into child records, and into lists through WriteRegistroList. Both counter
 * dictionaries are shared state filled during writing, so totals written by later records depend
 * on everything written before them.
 */
using Veltatec.Base.Utils;
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.SpedContribuicoes.Registros;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PelnoDex.Fiscal.SpedContribuicoes
{
    public class SpedContribuicoes
    {


        public string Pasta { get; set; }

        public string Arquivo { get; set; }

        public string DelimitadorCampo { get; set; }

        public string DelimitadorLinha { get; set; }

        /// <summary>
        /// Number of records written so far for each REG code, closing records included; it feeds
        /// the generated 9900 list and the 9990 total.
        /// </summary>
        public Dictionary<string, int> Contador9900 { get; set; }

        /// <summary>
        /// Records written so far per key taken from the first character of REG. Closing records
        /// (BlockTotalRecord) are excluded, which is why the totals below add one per block.
        /// </summary>
        public Dictionary<string, int> ContadorPorBloco { get; set; }

        /// <summary>
        /// Forwards to the Registro0000 currently held by Bloco_0.
        /// </summary>
        public DateTime DT_INI { get { return this.Bloco_0.Registro0000.DT_INI; } set { this.Bloco_0.Registro0000.DT_INI = value; } }

        public DateTime DT_FIN { get { return this.Bloco_0.Registro0000.DT_FIN; } set { this.Bloco_0.Registro0000.DT_FIN = value; } }

        public SpedContribuicoes()
        {
            DelimitadorLinha = "\n";
            DelimitadorCampo = "|";
            Contador9900 = new Dictionary<string, int>();
            ContadorPorBloco = new Dictionary<string, int>();
            Bloco_0 = new Bloco0();
            Bloco_A = new BlocoA();
            Bloco_C = new BlocoC();
            Bloco_D = new BlocoD();
            Bloco_F = new BlocoF();
            Bloco_M = new BlocoM();
            Bloco_1 = new Bloco1();
            Bloco_9 = new Bloco9();
        }

        public Bloco0 Bloco_0 { get; private set; }
        public BlocoA Bloco_A { get; private set; }
        public BlocoC Bloco_C { get; set; }
        public BlocoD Bloco_D { get; set; }
        public BlocoF Bloco_F { get; private set; }
        public BlocoM Bloco_M { get; set; }
        public Bloco1 Bloco_1 { get; private set; }
        public Bloco9 Bloco_9 { get; private set; }

        public void SalvarArquivo()
        {
            // Counters are cleared first so a second save does not add to the totals of the first.
            Contador9900.Clear();
            ContadorPorBloco.Clear();
            // The path is plain concatenation with no separator added, so Pasta must already end
            // with one. FileMode.Create truncates any existing file.
            using (FileStream fileStream = new FileStream(Pasta + Arquivo, FileMode.Create, FileAccess.Write))
            {
                StreamWriter streamWriter = new StreamWriter(fileStream);
                // Order matters: block 9 goes last so its generated lists and totals see the
                // counts of every earlier block.
                WriteBloco(streamWriter, Bloco_0);
                WriteBloco(streamWriter, Bloco_A);
                WriteBloco(streamWriter, Bloco_C);
                WriteBloco(streamWriter, Bloco_D);
                WriteBloco(streamWriter, Bloco_F);
                WriteBloco(streamWriter, Bloco_M);
                WriteBloco(streamWriter, Bloco_1);
                WriteBloco(streamWriter, Bloco_9);
                // Closing the writer flushes its buffered text; without it the file could be left
                // incomplete.
                streamWriter.Close();
                fileStream.Close();
            }
        }

        public void CreateFileStream()
        {
            Contador9900.Clear();
            ContadorPorBloco.Clear();
            using (FileStream fileStream = new FileStream(Pasta + Arquivo, FileMode.Create, FileAccess.Write))
            {
                StreamWriter streamWriter = new StreamWriter(fileStream);
                WriteBloco(streamWriter, Bloco_0);
                WriteBloco(streamWriter, Bloco_A);
                WriteBloco(streamWriter, Bloco_C);
                WriteBloco(streamWriter, Bloco_D);
                WriteBloco(streamWriter, Bloco_F);
                WriteBloco(streamWriter, Bloco_M);
                WriteBloco(streamWriter, Bloco_1);
                WriteBloco(streamWriter, Bloco_9);
                streamWriter.Close();
                fileStream.Close();
            }
        }

        public Stream GetFileStream()
        {
            // Opens the file written by SalvarArquivo for reading; FileMode.Open throws if it does
            // not exist, and the caller owns and must dispose the stream.
            FileStream fileStream = new FileStream(Pasta + Arquivo, FileMode.Open, FileAccess.Read);
            return fileStream;
        }

        public void WriteBloco(StreamWriter streamWriter, Bloco bloco)
        {
            if (bloco != null)
            {
                // Every public property of the block's runtime type must be a Registro subclass,
                // otherwise an exception stops the write. Records come out in the order reflection
                // returns the properties.
                PropertyInfo[] infos = bloco.GetType().GetProperties();
                foreach (PropertyInfo info in infos)
                {
                    if (info.PropertyType.IsSubclassOf(typeof(Registro)))
                    {
                        var registro = info.GetValue(bloco, null);
                        WriteRegistro(streamWriter, bloco, (Registro) registro);
                    }
                    else
                    {
                        throw new Exception(string.Format("A propriedade [{0}] do Bloco [{1}] tem uma definição inválida.", info.Name, bloco.GetType().Name));
                    }
                }
            }
        }

        public void WriteRegistro(StreamWriter streamWriter, Bloco bloco, Registro registro)
        {

            if (registro != null)
            {

                #region Contador por registro e por bloco

                if (Contador9900.ContainsKey(registro.REG))
                {
                    Contador9900[registro.REG] = Contador9900[registro.REG] + 1;
                }
                else
                {
                    Contador9900.Add(registro.REG, 1);
                }

                // Key for ContadorPorBloco, derived from the first character of REG.
                var blocoAtual = FormaterUtils.FormatString(registro.REG[0]);

                if (!(registro is BlockTotalRecord))
                {
                    if (ContadorPorBloco.ContainsKey(blocoAtual))
                    {
                        ContadorPorBloco[blocoAtual] = ContadorPorBloco[blocoAtual] + 1;
                    }
                    else
                    {
                        ContadorPorBloco.Add(blocoAtual, 1);
                    }
                }
                else
                {
                    ((BlockTotalRecord)registro).LineCount = ContadorPorBloco[blocoAtual] + 1;
                }

                if (registro is Registros.Registro9990)
                {
                    ((Registros.Registro9990)registro).QTD_LIN = Contador9900["9900"] + 3;
                }

                if (registro is Registros.Registro9999)
                {
                    int qtd = 0;
                    foreach (var item in ContadorPorBloco)
                    {
                        // Each block adds its count plus one for its uncounted closing record. For
                        // blocks with 10 and 15 records this gives 11 + 16, and the final +1 makes
                        // 28.
                        qtd += item.Value + 1;
                    }

                    ((Registros.Registro9999)registro).QTD_LIN = qtd + 1;
                }

                #endregion


                // Set once the parent's line has been ended, so that child records start on their
                // own line and the delimiter is not written twice.
                bool linhaJaCriada = false;
                PropertyInfo propertyReg = registro.GetType().GetProperty("REG");
                // REG is written first regardless of where reflection lists it; First throws if
                // REG lacks CampoSpedAttribute.
                var propertyRegAttribute = (CampoSpedAttribute)propertyReg.GetCustomAttributes(typeof(CampoSpedAttribute), true).First();
                WriteCampoSped(streamWriter, bloco, registro, propertyReg, propertyRegAttribute, propertyReg.GetValue(registro, null));

                PropertyInfo[] infosRegistro = registro.GetType().GetProperties();

                foreach (var propertyRegistro in infosRegistro)
                {
                    if (propertyReg.Name == propertyRegistro.Name)
                    {
                        continue;
                    }

                    // Only properties carrying CampoSpedAttribute are output; a property with
                    // several such attributes is written once per attribute.
                    var attributes = propertyRegistro.GetCustomAttributes(typeof(CampoSpedAttribute), true);

                    foreach (CampoSpedAttribute attribute in attributes)
                    {
                        var valueProperty = propertyRegistro.GetValue(registro, null);
                        if (propertyRegistro.PropertyType == typeof(string))
                        {
                            WriteCampoSped(streamWriter, bloco, registro, propertyRegistro, attribute, valueProperty);
                        }
                        else if (propertyRegistro.PropertyType.IsClass != true)
                        {
                            WriteCampoSped(streamWriter, bloco, registro, propertyRegistro, attribute, valueProperty);
                        }
                        else if (propertyRegistro.PropertyType.IsSubclassOf(typeof(Registro)))
                        {
                            if (!linhaJaCriada)
                            {
                                // The parent line is ended before the first child. Field
                                // properties listed after a child would be appended to the last
                                // child's line, so children must follow all fields.
                                streamWriter.Write(DelimitadorLinha);
                                linhaJaCriada = true;
                            }
                            WriteRegistro(streamWriter, bloco, (Registro)valueProperty);
                        }
                        else if (propertyRegistro.PropertyType.GetInterfaces().Any(x => x == typeof(IRegistroList)))
                        {
                            if (!linhaJaCriada)
                            {
                                streamWriter.Write(DelimitadorLinha);
                                linhaJaCriada = true;
                            }
                            WriteRegistroList(streamWriter, bloco, propertyRegistro, valueProperty);
                        }
                        else
                        {
                            // Any other class type, such as an unsupported collection, aborts the
                            // whole write.
                            throw new Exception(string.Format("O campo [{0}] do registro [{1}] tem uma definição inválida.", propertyRegistro.Name, registro.GetType().Name));
                        }
                    }
                }

                // A record without children still needs its line terminator here.
                if (!linhaJaCriada)
                {
                    streamWriter.Write(DelimitadorLinha);
                }
            }
        }

        public void WriteRegistroList(StreamWriter streamWriter, Bloco bloco, PropertyInfo property, dynamic registroList)
        {

            // Decides by the list's element type; the dynamic parameter resolves Clear, Add and
            // Count at run time.
            var typeGeneric = property.PropertyType.GetGenericArguments().First();

            if (typeGeneric == typeof(Registros.Registro9900))
            {
                // The 9900 list is rebuilt from the counters on every save. It is fully built
                // before any item is written, because writing the items adds to Contador9900.
                registroList.Clear();
                foreach (var regBlocoX in this.Contador9900)
                {
                    var r9900 = new Registros.Registro9900();
                    r9900.REG_BLC = regBlocoX.Key;
                    r9900.QTD_REG_BLC = regBlocoX.Value;
                    registroList.Add(r9900);
                }

                var r9990 = new Registros.Registro9900();
                r9990.REG_BLC = "9990";
                r9990.QTD_REG_BLC = 1;
                registroList.Add(r9990);

                var r9999 = new Registros.Registro9900();
                r9999.REG_BLC = "9999";
                r9999.QTD_REG_BLC = 1;
                registroList.Add(r9999);

                var r9900r9900 = new Registros.Registro9900();
                r9900r9900.REG_BLC = "9900";
                // Counts the dictionary entries plus the three lines appended here. Example: 20
                // distinct codes give 23 list entries, and this entry reports 23.
                r9900r9900.QTD_REG_BLC = Contador9900.Count + 3;
                registroList.Add(r9900r9900);
            }

            // A null or empty list writes nothing.
            if (registroList != null && registroList.Count > 0)
            {
                foreach (var registroItem in registroList)
                {
                    WriteRegistro(streamWriter, bloco, registroItem);
                }
            }
        }

        public void WriteCampoSped(StreamWriter streamWriter, Bloco bloco, Registro registro, PropertyInfo property, CampoSpedAttribute campoSped, object value)
        {
            // Every field, REG included, is preceded by the field delimiter, giving lines such as
            // |0000|value.
            streamWriter.Write(DelimitadorCampo);
            // The attribute alone decides the text written for the value.
            var r = campoSped.GetValorFormatado(registro, property, value);
            streamWriter.Write(r);
        }
    }
}
