using Veltatec.Base.Utils;
using FastReport;
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Veltatec.NFe.Impressao.Utils
{
    /// <summary>
    /// Métodos utilitários para os relatórios de impressão.
    /// </summary>
    internal static class ImpressaoReportUtils
    {
        /// <summary>
        /// Método para registrar os dados do XML da NF-e ou NFC-e para o DanfeNfe e o DanfeNfce.
        /// </summary>
        /// <param name="report">Relatório do FastReport.</param>
        /// <param name="xmlDoc">O XML contendo os dados para serem impressos no DANFE.</param>
        /// <param name="modelo">Modelo do documento fiscal (55 - NF-e, 65 - NFC-e).</param>
        public static void RegisterDataXml(this Report report, XmlDocument xmlDoc, string modelo)
        {
            // The whole XML is loaded into a DataSet so that FastReport can bind each element name
            // as a table.
            DataSet dataSet = new DataSet();

            using (MemoryStream xmlStream = new MemoryStream())
            {
                xmlDoc.Save(xmlStream);
                xmlStream.Flush();
                // The stream must be rewound after Save, or ReadXml would start at the end and
                // read nothing.
                xmlStream.Seek(0, SeekOrigin.Begin);
                dataSet.ReadXml(xmlStream);
                xmlStream.Close();
            }

            #region Cria as Tabelas Ausentes

            // ReadXml only creates tables for elements present in the XML, so optional groups are
            // added empty here so that template bindings to them still resolve.
            if (dataSet.Tables["dest"] == null)
            {
                DataTable dataTable = new DataTable("dest");
                dataTable.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn("xNome", typeof(string)),
                    new DataColumn("CPF", typeof(string))
                });
                dataSet.Tables.Add(dataTable);
            }

            if (dataSet.Tables["enderDest"] == null)
            {
                DataTable dataTable = new DataTable("enderDest");
                dataTable.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn("xLgr", typeof(string)),
                    new DataColumn("nro", typeof(string)),
                    new DataColumn("xBairro", typeof(string)),
                    new DataColumn("xMun", typeof(string)),
                    new DataColumn("UF", typeof(string)),
                    new DataColumn("CEP", typeof(string)),
                    new DataColumn("fone", typeof(string))
                });
                dataSet.Tables.Add(dataTable);
            }

            if (dataSet.Tables["obsCont"] == null)
            {
                DataTable dataTable = new DataTable("obsCont");
                dataTable.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn("xTexto", typeof(string)),
                    new DataColumn("xCampo", typeof(string)),
                });
                dataSet.Tables.Add(dataTable);
            }

            if (dataSet.Tables["infAdic"] == null)
            {
                DataTable dataTable = new DataTable("infAdic");
                dataTable.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn("infCpl", typeof(string))
                });
                // A single empty row is added so that bands bound to infAdic print once instead of
                // being skipped.
                dataTable.Rows.Add(string.Empty);
                dataSet.Tables.Add(dataTable);
            }

            // Every NF-e or NFC-e has at least one det/prod, so the prod table is expected to
            // exist here.
            DataTable prodDataTable = dataSet.Tables["prod"];
            if (!prodDataTable.HasColumn("vDesc"))
            {
                prodDataTable.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn("vDesc", typeof(string))
                });
            }
            // The NF-e template shows per-item ICMS and IPI, which are nested deeper than the prod
            // element and would not otherwise appear as prod columns.
            if (modelo == "55")
            {
                prodDataTable.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn("orig", typeof(string)),
                    new DataColumn("CST", typeof(string)),
                    new DataColumn("vBC", typeof(string)),
                    new DataColumn("vICMS", typeof(string)),
                    new DataColumn("pICMS", typeof(string)),
                    new DataColumn("vIPI", typeof(string)),
                    new DataColumn("pIPI", typeof(string))
                });

                DataTable detDataTable = dataSet.Tables["det"];
                foreach (DataRow prodDataRow in prodDataTable.Rows)
                {
                    // ReadXml links prod to its parent det through the generated det_Id column,
                    // which is used here to find the item's nItem.
                    int det_Id = Convert.ToInt32(prodDataRow["det_Id"]);
                    DataView view = new DataView(detDataTable)
                    {
                        RowFilter = string.Format("det_id = '{0}'", det_Id)
                    };

                    if (view.Count == 0)
                        continue;

                    // nItem is the item number attribute used below to locate the same det node
                    // directly in the XML.
                    string nItem = Convert.ToString(view[0]["nItem"]);

                    prodDataRow["orig"] = FindIcmsValue(xmlDoc, nItem, "orig");
                    prodDataRow["CST"] = FindIcmsValue(xmlDoc, nItem, "CST", "CSOSN");
                    prodDataRow["vBC"] = FindIcmsValue(xmlDoc, nItem, "vBC");
                    prodDataRow["vICMS"] = FindIcmsValue(xmlDoc, nItem, "vICMS");
                    prodDataRow["pICMS"] = FindIcmsValue(xmlDoc, nItem, "pICMS");
                    prodDataRow["vIPI"] = FindIpiValue(xmlDoc, nItem, "vIPI");
                    prodDataRow["pIPI"] = FindIpiValue(xmlDoc, nItem, "pIPI");
                }

                if (!dataSet.HasDataTable("vol"))
                {
                    DataTable dataTable = new DataTable("vol");
                    dataTable.Columns.AddRange(new DataColumn[]
                    {
                        new DataColumn("qVol", typeof(string)),
                        new DataColumn("esp", typeof(string)),
                        new DataColumn("pesoB", typeof(string)),
                        new DataColumn("pesoL", typeof(string)),
                        new DataColumn("marca", typeof(string)),
                    });
                    dataSet.Tables.Add(dataTable);
                }

                if (!dataSet.HasDataTable("veicTransp"))
                {
                    DataTable dataTable = new DataTable("veicTransp");
                    dataTable.Columns.AddRange(new DataColumn[]
                    {
                        new DataColumn("placa", typeof(string)),
                        new DataColumn("UF", typeof(string))
                    });
                    dataSet.Tables.Add(dataTable);
                }

                if (!dataSet.HasDataTable("transporta"))
                {
                    DataTable dataTable = new DataTable("transporta");
                    dataTable.Columns.AddRange(new DataColumn[]
                    {
                        new DataColumn("xNome", typeof(string)),
                        new DataColumn("xEnder", typeof(string)),
                        new DataColumn("xMun", typeof(string)),
                        new DataColumn("PA", typeof(string))
                    });
                    dataSet.Tables.Add(dataTable);
                }

                if (!dataSet.HasDataTable("fat"))
                {
                    DataTable dataTable = new DataTable("fat");
                    dataTable.Columns.AddRange(new DataColumn[]
                    {
                        new DataColumn("nFat", typeof(string)),
                        new DataColumn("vOrig", typeof(string)),
                        new DataColumn("vLiq", typeof(string)),
                    });
                    dataSet.Tables.Add(dataTable);
                }

                if (!dataSet.HasDataTable("dup"))
                {
                    DataTable dataTable = new DataTable("dup");
                    // dVenc is typed DateTime so the template can format the due date the same way
                    // as when the table comes from the XML.
                    dataTable.Columns.AddRange(new DataColumn[]
                    {
                        new DataColumn("nDup", typeof(string)),
                        new DataColumn("dVenc", typeof(DateTime)),
                        new DataColumn("vDup", typeof(string)),
                    });
                    dataSet.Tables.Add(dataTable);
                }
            }
            if (modelo == "65")
            {
                if (dataSet.Tables["detPag"] == null)
                {
                    DataTable detPag = new DataTable("detPag");
                    detPag.Columns.AddRange(new DataColumn[]
                    {
                        new DataColumn("tPag", typeof(string)),
                        new DataColumn("vPag", typeof(string)),
                    });
                    // When pag exists but detPag does not, tPag and vPag sit directly under pag,
                    // so they are copied into a detPag table to give the template one shape to
                    // bind.
                    if (dataSet.Tables["pag"] != null)
                    {
                        DataTable pag = dataSet.Tables["pag"];
                        foreach (DataRow pagRow in pag.Rows)
                        {
                            DataRow detPagRow = detPag.NewRow();
                            detPagRow["tPag"] = pagRow["tPag"];
                            detPagRow["vPag"] = pagRow["vPag"];
                            detPag.Rows.Add(detPagRow);
                        } 
                        // The table is only added when pag exists, so without pag there is still
                        // no detPag table.
                        dataSet.Tables.Add(detPag);
                    }
                }

                if (dataSet.Tables["infNFeSupl"] == null)
                {
                    DataTable dataTable = new DataTable("infNFeSupl");
                    dataTable.Columns.AddRange(new DataColumn[]
                    {
                        new DataColumn("qrCode", typeof(string)),
                        new DataColumn("urlChave", typeof(string)),
                    });
                    dataSet.Tables.Add(dataTable);
                }
            }

            // infProt is missing in an XML without an authorisation protocol, and the table is
            // added empty so the protocol fields print blank.
            if (dataSet.Tables["infProt"] == null)
            {
                DataTable dataTable = new DataTable("infProt");
                dataTable.Columns.AddRange(new DataColumn[]
                {
                        new DataColumn("dhRecbto", typeof(DateTime)),
                        new DataColumn("nProt", typeof(string)),
                });
                dataSet.Tables.Add(dataTable);
            }

            #endregion

            // All missing tables must exist before registration, because the registered DataSet
            // defines what the template can bind.
            report.RegisterData(dataSet);
        }

        /// <summary>
        /// Método que retorna true se o DataSet contém a DataTable informada.
        /// </summary>
        /// <param name="dataSet">DataSet</param>
        /// <param name="name">Nome da Tabela</param>
        private static bool HasDataTable(this DataSet dataSet, string name)
        {
            return dataSet.Tables[name] != null;
        }

        /// <summary>
        /// Método que retorna true se o DataTable contém a DataColumn informada.
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="name">Nome da Coluna</param>
        /// <returns></returns>
        private static bool HasColumn(this DataTable dataTable, string name)
        {
            return dataTable.Columns.Contains(name);
        }

        /// <summary>
        /// Método que busca o valor do ICMS do item informado.
        /// </summary>
        /// <param name="xmlDoc">XML da NF-e ou NFC-e.</param>
        /// <param name="nItem">Item ao qual será buscado o valor do ICMS.</param>
        /// <param name="campos">Campos que serão buscados.</param>
        /// <returns></returns>
        private static string FindIcmsValue(XmlDocument xmlDoc, string nItem, params string[] campos)
        {
            //Pega o xmlns do NFe.
            string xmlns = xmlDoc.DocumentElement.Attributes["xmlns"].Value;

            //Seta o namespace do XML.
            XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlDoc.NameTable);
            // The NF-e default namespace has to be mapped to a prefix, because XPath 1.0 cannot
            // match elements in a default namespace without one.
            xmlnsManager.AddNamespace("nfe", xmlns);

            //Possíveis CSTs para procurar o resultado
            ArrayList ICMSList = new ArrayList()
            {
                "ICMS00",
                "ICMS02",
                "ICMS10",
                "ICMS15",
                "ICMS20",
                "ICMS30",
                "ICMS40",
                "ICMS51",
                "ICMS53",
                "ICMS60",
                "ICMS61",
                "ICMS70",
                "ICMS90",
                "ICMSSN101",
                "ICMSSN102",
                "ICMSSN201",
                "ICMSSN202",
                "ICMSSN500",
                "ICMSSN900",
                "ICMSPart",
                "ICMSST"
            };

            //Pega o nó do item informado, usando o XPath.
            XmlNode itemNode = xmlDoc.SelectSingleNode("//nfe:det[@nItem = " + nItem + "]", xmlnsManager);

            // An item holds only one ICMS group, so the first group in this list that exists is
            // the one that is read.
            foreach (string ICMSaux in ICMSList)
            {
                //Tenta encontrar determinado nó do ICMS.
                System.Xml.XmlNode infICMSNode = itemNode.SelectSingleNode("./nfe:imposto/nfe:ICMS/nfe:" + ICMSaux, xmlnsManager);
                if (infICMSNode == null)
                {
                    //O nó não existe, 
                    continue;
                }

                // Fields are tried in order, so passing "CST", "CSOSN" returns the CST for normal
                // regimes and the CSOSN for Simples Nacional.
                foreach (string campo in campos)
                {
                    //Procura o campo dentro do item encontrado.
                    XmlNode campoNode = infICMSNode.SelectSingleNode("./nfe:" + campo, xmlnsManager);
                    if (campoNode == null)
                    {
                        //Campo não encontrado.
                        continue;
                    }

                    // orig, CST and CSOSN are codes and are returned as text, so leading zeros
                    // such as "00" are kept.
                    if (campoNode.Name == "CST" || campoNode.Name == "CSOSN" || campoNode.Name == "orig")
                    {
                        return campoNode.InnerText;
                    }

                    //O campo existe no XML originigário da NF-e
                    return string.Format("{0:0.00}", Convert.ToDecimal(campoNode.InnerText, CultureUtils.EN_US));
                }
            }

            // "0" is returned when the item has no matching group or field, so the template shows
            // zero instead of blank.
            return "0";
        }

        /// <summary>
        /// Método que busca o valor do IPI do item informado.
        /// </summary>
        /// <param name="xmlDoc">XML da NF-e ou NFC-e.</param>
        /// <param name="nItem">Item ao qual será buscado o valor do IPI.</param>
        /// <param name="campos">Campos que serão buscados.</param>
        /// <returns></returns>
        private static string FindIpiValue(XmlDocument xmlDoc, string nItem, params string[] campos)
        {
            //Pega o xmlns do NFe.
            string xmlns = xmlDoc.DocumentElement.Attributes["xmlns"].Value;

            //Seta o namespace do XML.
            XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlDoc.NameTable);
            xmlnsManager.AddNamespace("nfe", xmlns);

            //Possíveis CSTs para procurar o resultado
            ArrayList IPIList = new ArrayList()
            {
                "IPITrib"
            };

            //Pega o nó do item informado, usando o XPath.
            XmlNode itemNode = xmlDoc.SelectSingleNode("//nfe:det[@nItem = " + nItem + "]", xmlnsManager);

            foreach (string IPIaux in IPIList)
            {
                //Tenta encontrar determinado nó do IPI.
                System.Xml.XmlNode infIPINode = itemNode.SelectSingleNode("./nfe:imposto/nfe:IPI/nfe:" + IPIaux, xmlnsManager);
                if (infIPINode == null)
                {
                    //O nó não existe, 
                    continue;
                }

                // Amounts in the XML use a dot decimal separator and are parsed with en-US
                // culture. With the current culture, "12.5" would print as "12,50" under pt-BR.
                foreach (string campo in campos)
                {
                    //Procura o campo dentro do item encontrado.
                    XmlNode campoNode = infIPINode.SelectSingleNode("./nfe:" + campo, xmlnsManager);
                    if (campoNode == null)
                    {
                        //Campo não encontrado.
                        continue;
                    }

                    //O campo existe no XML originigário da NF-e
                    return string.Format("{0:0.00}", Convert.ToDecimal(campoNode.InnerText, CultureUtils.EN_US));
                }
            }

            // Items without IPITrib, such as exempt IPI, get "0".
            return "0";
        }

        /// <summary>
        /// Método utilitário para configurar a logomarca no DANFE.
        /// </summary>
        /// <param name="report">Relatório do FastReport.</param>
        /// <param name="name">Nome da logomarca.</param>
        /// <param name="logomarca">Logomarca do cliente em byte[].</param>
        public static void SetLogomarca(this Report report, string name, byte[] logomarca)
        {
            // Without a logo the template keeps whatever picture it was designed with.
            if (logomarca == null || logomarca.Length == 0) return;
            MemoryStream stream = new MemoryStream(logomarca);
            Image image = Image.FromStream(stream);
            if(image == null) return;
            // Only the object with this name is replaced, so each template must name its logo
            // picture as the caller expects.
            PictureObject shape1Picture = (PictureObject)report.FindObject(name);
            if (shape1Picture != null)
            {
                shape1Picture.Image = image;
            }
        }
    }
}
