/*
 * Runs a price-lookup service for networked barcode terminals through a native library, using two
 * background workers whose handles are kept in static fields. ChecarExecutarServico reads the
 * first active BuscaPrecoVO record and either restarts the service with Executar or stops it with
 * Parar. Executar stops any running workers, resets the native library, then starts a
 * connection-polling worker and a barcode worker. The barcode worker looks up each received EAN in
 * the database and sends back either a name and price or a not-found reply. Each worker stops
 * itself once its static handle is cleared, replaced or flagged.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using Veltatec.Serialization;
using PelnoDex.Business.Operacoes.Servicos;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Mobile;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Servico;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Threading;

namespace PelnoDex.Web.Recursos.BuscaPrecoGertec
{
    public static class BuscaPrecoGertecAssistent
    {
        #region Propriedades

        /// <summary>
        /// Shared handle for the connection-polling worker. The worker compares this field's Thread
        /// with its own thread on each pass, so assigning a new handle or null makes the old worker
        /// return.
        /// </summary>
        public static ThreadBuscaPreco ThreadBuscaPrecoConexao;

        /// <summary>
        /// Shared handle for the barcode worker, checked by MetodoBuscaPrecoEan in the same way as
        /// the connection handle.
        /// </summary>
        public static ThreadBuscaPreco ThreadBuscaPrecoEan;

        #endregion

        #region importacao da dll externa

        /// <summary>
        /// Every import uses a relative library path, so where the library is found depends on the
        /// process's current directory.
        /// </summary>
        [DllImport(@"..\Recursos\BuscaPrecoGertec\SC501GER.dll")]
        public static extern void vInitialize();

        [DllImport(@"..\Recursos\BuscaPrecoGertec\SC501GER.dll")]
        public static extern void vFinalize();

        [DllImport(@"..\Recursos\BuscaPrecoGertec\SC501GER.dll")]
        public static extern int iTypeTerm(uint ID);

        [DllImport(@"..\Recursos\BuscaPrecoGertec\SC501GER.dll", EntryPoint = "_TermGertecServer")]
        public static extern void TermGertecServer();

        /// <summary>
        /// Fills the TTABSOCK table passed by ref. MetodoBuscaPrecoConexao passes 0 as the second
        /// argument.
        /// </summary>
        [DllImport(@"..\Recursos\BuscaPrecoGertec\SC501GER.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void GetTabConectados(ref BuscaPrecoGertecAssistent.TTABSOCK config, int nada);

        [DllImport(@"..\Recursos\BuscaPrecoGertec\SC501GER.dll")]
        public static extern void TCinet_ntoa(uint nIP, byte[] buf);

        /// <summary>
        /// Returns true when a barcode has arrived. The terminal id it writes to id is the value
        /// passed to bSendProdNotFound or bSendProdPrice as the reply.
        /// </summary>
        [DllImport(@"..\Recursos\BuscaPrecoGertec\SC501GER.dll")]
        public static extern bool bReceiveBarcode(ref int id, ref int porta, byte[] buffer, ref int Nbr);

        [DllImport(@"..\Recursos\BuscaPrecoGertec\SC501GER.dll")]
        public static extern bool bSendProdNotFound(int id);

        /// <summary>
        /// Both byte arrays are built by MetodoBuscaPrecoEan as zero-terminated single-byte text.
        /// </summary>
        [DllImport(@"..\Recursos\BuscaPrecoGertec\SC501GER.dll")]
        public static extern bool bSendProdPrice(int id, byte[] nameProd, byte[] priceProd);

        #endregion

        #region Ferramentas

        /// <summary>
        /// If reading the record throws, the error is logged and neither Executar nor Parar runs.
        /// Because Executar always restarts, running this while the service is active replaces both
        /// workers.
        /// </summary>
        public static void ChecarExecutarServico()
        {
            try
            {
                var busca = new BuscaPrecoVO();
                busca = EntityUtils.GetAll(busca, ExpressionList.New(
                    () => busca.IsAtivo), 1).FirstOrDefault();

                if (busca != null && busca.IsAtivo)
                {
                    Executar();
                }
                else
                {
                    Parar();
                }
            }
            catch (Exception ex)
            {
                VeltatecServiceBusiness.SaveErrorLog(ServicoCodigoEnum.BuscaPrecoGertec, ex.Message);
            }
        }

        /// <summary>
        /// Each wait loop keeps setting the abort flag until the old thread dies. A worker checks
        /// the flag only between passes, so this can block for about one sleep interval (3 s or 1
        /// s) or longer while a native call is in progress. The library is reset only after both
        /// old workers are gone, and new workers are created only after the reset.
        /// </summary>
        public static void Executar()
        {
            try
            {
                while (ThreadBuscaPrecoConexao != null && ThreadBuscaPrecoConexao.Thread.IsAlive)
                {
                    ThreadBuscaPrecoConexao.MarkAbort();
                }

                while (ThreadBuscaPrecoEan != null && ThreadBuscaPrecoEan.Thread.IsAlive)
                {
                    ThreadBuscaPrecoEan.MarkAbort();
                }

                vFinalize();
                vInitialize();
                TermGertecServer();

                ThreadBuscaPrecoConexao = new ThreadBuscaPreco(new ThreadStart(MetodoBuscaPrecoConexao));

                ThreadBuscaPrecoConexao.Start();

                ThreadBuscaPrecoEan = new ThreadBuscaPreco(new ThreadStart(MetodoBuscaPrecoEan));

                ThreadBuscaPrecoEan.Start();


            }
            catch (Exception ex)
            {
                VeltatecServiceBusiness.SaveErrorLog(ServicoCodigoEnum.BuscaPrecoGertec, ex.Message);
            }
        }

        /// <summary>
        /// Unlike Executar, this clears each handle inside the loop, so the loop ends after one
        /// pass and the worker is not waited on. The worker sees the null handle on its next pass
        /// and returns.
        /// </summary>
        public static void Parar()
        {
            try
            {
                // Records whether any live worker was found, so vFinalize is called only when
                // something was running.
                var a = false;
                while (ThreadBuscaPrecoConexao != null && ThreadBuscaPrecoConexao.Thread.IsAlive)
                {
                    ThreadBuscaPrecoConexao.MarkAbort();
                    ThreadBuscaPrecoConexao = null;
                    a = true;
                }

                while (ThreadBuscaPrecoEan != null && ThreadBuscaPrecoEan.Thread.IsAlive)
                {
                    ThreadBuscaPrecoEan.MarkAbort();
                    ThreadBuscaPrecoEan = null;
                    a = true;
                }

                if (a)
                {
                    BuscaPrecoGertecAssistent.vFinalize();
                }
            }
            catch (Exception ex)
            {
                VeltatecServiceBusiness.SaveErrorLog(ServicoCodigoEnum.BuscaPrecoGertec, ex.Message);
            }
        }

        /// <summary>
        /// Polls the native connection table every 3 seconds. For each occupied socket slot it
        /// converts the matching IP to text and maps the terminal type to a label.
        /// </summary>
        public static void MetodoBuscaPrecoConexao()
        {
            try
            {
                while (true)
                {
                    // This is a cooperative stop. The worker exits when its handle was cleared,
                    // replaced or flagged for abort, and it checks once per pass.
                    if (ThreadBuscaPrecoConexao == null || ThreadBuscaPrecoConexao.Thread != Thread.CurrentThread || (ThreadBuscaPrecoConexao.IsAbort && ThreadBuscaPrecoConexao.Thread.IsAlive))
                    {
                        return;
                    }

                    var config = default(BuscaPrecoGertecAssistent.TTABSOCK);

                    BuscaPrecoGertecAssistent.GetTabConectados(ref config, 0);

                    // Slot i in TabSock is paired with TabelaIp[i + 1]. For example, slot 0 reads
                    // TabelaIp[1] and slot 1019 reads TabelaIp[1020], both within the 1023-element
                    // arrays.
                    for (var i = 0; i < 1020; i++)
                    {
                        var a = i + 1;
                        if (config.TabSock[i] != 0)
                        {
                            byte[] buf = new byte[20];
                            uint nIp = config.TabelaIp[a];

                            TCinet_ntoa(nIp, buf);

                            config.TabelaIp[a] = nIp;

                            string ip = "";

                            // Builds the IP text from the 20-byte buffer, stopping at the first
                            // zero byte or after 20 bytes if none is found.
                            for (int j = 0; j < 20; j++)
                            {
                                if (buf[j] == 0)
                                {
                                    break;
                                }
                                ip += ((char) buf[j]).ToString();
                            }

                            var tipo = "";

                            var tab = config.TabSock[i];
                            // Type codes 0, 1 and 2 map to labels. Any other code leaves tipo
                            // empty, and iTypeTerm may be called up to three times for one slot.
                            if (BuscaPrecoGertecAssistent.iTypeTerm(tab) == 0)
                            {
                                tipo = "TC501";
                            }
                            else if (BuscaPrecoGertecAssistent.iTypeTerm(tab) == 1)
                            {
                                tipo = "Busca-Preço/TC502";
                            }
                            else if (BuscaPrecoGertecAssistent.iTypeTerm(tab) == 2)
                            {
                                tipo = "TC505";
                            }

                            string
                                info = ip;
                            info = config.TabSock[i].ToString() + " - " + tipo + " - " + ip;
                        }
                    }

                    System.Threading.Thread.Sleep(3000);
                }
            }
            catch (Exception ex)
            {
                VeltatecServiceBusiness.SaveErrorLog(ServicoCodigoEnum.BuscaPrecoGertec, ex.Message);
            }
        }

        /// <summary>
        /// Handles one barcode read per pass. The inner try logs a failed lookup and keeps the loop
        /// running, while an exception reaching the outer catch ends the worker.
        /// </summary>
        public static void MetodoBuscaPrecoEan()
        {
            try
            {
                while (true)
                {
                    if (ThreadBuscaPrecoEan == null || ThreadBuscaPrecoEan.Thread != Thread.CurrentThread || (ThreadBuscaPrecoEan.IsAbort && ThreadBuscaPrecoEan.Thread.IsAlive))
                    {
                        return;
                    }

                    try
                    {
                        int id = 0, porta = 0, Nbr = 0;
                        byte[] bufferEan = new byte[20];

                        bool flag = BuscaPrecoGertecAssistent.bReceiveBarcode(ref id, ref porta, bufferEan, ref Nbr);
                        if (flag)
                        {
                            string ean = "";

                            // Reads from index 1, not 0, and takes at most 13 characters (indices
                            // 1 to 13), stopping early at a zero byte. If index 1 is already zero,
                            // ean stays empty and the terminal gets a not-found reply.
                            for (int i = 1; i < 14; i++)
                            {
                                if (bufferEan[i] == 0)
                                {
                                    break;
                                }
                                ean += ((char) bufferEan[i]).ToString();
                            }

                            if (!StringUtils.IsEmpty(ean))
                            {
                                var produtoTabelaPadrao = new ProdutoCadastroTabelaPadraoVW();

                                // A new entity manager is opened for each barcode and disposed as
                                // soon as the query returns.
                                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                                {
                                    // Selects only the description and sale price of the first row
                                    // (Max(1)) whose packaging EAN matches. FirstOrDefault gives
                                    // null when no row matches.
                                    produtoTabelaPadrao = QueryCommand.Of(em, produtoTabelaPadrao)
                                        .Select(() => produtoTabelaPadrao.ProdutoEstoque.ProdutoEmbalagem.Produto.Descricao,
                                            () => produtoTabelaPadrao.FormacaoPreco.PrecoVenda)
                                        .Where(() => produtoTabelaPadrao.ProdutoEstoque.ProdutoEmbalagem.Ean == ean)
                                        .Max(1).ToArray<ProdutoCadastroTabelaPadraoVW>().FirstOrDefault();
                                }

                                // A null result or any missing link down to Produto counts as not
                                // found. The continue here skips the one-second sleep, so the next
                                // read starts at once.
                                if (produtoTabelaPadrao?.ProdutoEstoque?.ProdutoEmbalagem?.Produto == null)
                                {
                                    BuscaPrecoGertecAssistent.bSendProdNotFound(id);
                                    continue;
                                }

                                // Both reply buffers hold 100 bytes. Each character is cast to a
                                // byte, keeping only the low 8 bits of its UTF-16 code, and a zero
                                // byte is written after the last character.
                                var nomeProduto = new byte[100];
                                var precoProduto = new byte[100];
                                var j2 = 0;


                                // The description passes through StrMax with 20 before being
                                // copied. That string's length bounds the copy, and the zero
                                // terminator goes at index j2.
                                var strIn = StringUtils.StrMax(produtoTabelaPadrao.ProdutoEstoque.ProdutoEmbalagem.Produto.Descricao, 20);
                                for (var j1 = 0; j1 < strIn.Length; j1++)
                                {
                                    var c = strIn[j1];
                                    nomeProduto[j2] = (byte) c;
                                    j2++;
                                }
                                nomeProduto[j2] = 0;

                                // A missing FormacaoPreco or PrecoVenda is sent as a price of 0.
                                // For example, a sale price of 12.5 yields "R$ " followed by
                                // FormatDecimal's text for 12.5.
                                var price = "R$ " + FormaterUtils.FormatDecimal(produtoTabelaPadrao.FormacaoPreco?.PrecoVenda ?? 0);

                                var j3 = 0;
                                foreach (var c1 in price)
                                {
                                    precoProduto[j3] = (byte) c1;
                                    j3++;
                                }

                                precoProduto[j3] = 0;

                                BuscaPrecoGertecAssistent.bSendProdPrice(id, nomeProduto, precoProduto);

                            }
                            else
                            {
                                BuscaPrecoGertecAssistent.bSendProdNotFound(id);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        VeltatecServiceBusiness.SaveErrorLog(ServicoCodigoEnum.BuscaPrecoGertec, ex.Message);
                    }

                    // Paces the barcode polling to at most about one read per second, except after
                    // a not-found reply from a lookup.
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                VeltatecServiceBusiness.SaveErrorLog(ServicoCodigoEnum.BuscaPrecoGertec, ex.Message);
            }
        }

        #endregion

        #region Structs

        /// <summary>
        /// Sequential layout with fixed-size inline byte arrays (21 bytes each) so the struct can
        /// be marshaled to native memory. tempoexib is a single byte.
        /// </summary>
        public struct TCCONFIG
        {
            public int Id;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] host;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] endereco;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] msknet;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] texto1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] texto2;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] texto3;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] texto4;

            public byte tempoexib;
        }

        /// <summary>
        /// Same fixed-size marshaling layout as TCCONFIG, with updserv holding 99 bytes instead of
        /// 21.
        /// </summary>
        public struct TCUPDCONFIG
        {
            public int Id;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] gateway;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] nameserver;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] tcname;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 99, ArraySubType = UnmanagedType.U1)]
            public byte[] updserv;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] upduser;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21, ArraySubType = UnmanagedType.U1)]
            public byte[] updpass;
        }

        /// <summary>
        /// Filled by GetTabConectados. It holds two 1023-element unsigned arrays followed by an
        /// int, and it starts as default, so its arrays are read only after the native call
        /// returns.
        /// </summary>
        public struct TTABSOCK
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1023, ArraySubType = UnmanagedType.U4)]
            public uint[] TabSock;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1023, ArraySubType = UnmanagedType.U4)]
            public uint[] TabelaIp;

            public int NumSockConec;
        }

        #endregion
    }

    

    /// <summary>
    /// Pairs a worker thread with a stop flag that the worker reads cooperatively. The wrapper
    /// never interrupts or aborts the thread itself.
    /// </summary>
    public class ThreadBuscaPreco
    {
        
        public Thread Thread { get; set; }
        public bool IsAbort { get; set; }

        public ThreadBuscaPreco(ThreadStart threadStart)
        {
            Thread = new Thread(threadStart);
            // A background thread does not keep the process alive, so the workers end with the
            // process even if they were never flagged.
            Thread.IsBackground = true;
        }

        /// <summary>
        /// Only sets the flag. A worker blocked inside a native call or a sleep notices it on its
        /// next pass.
        /// </summary>
        public void MarkAbort()
        {
            this.IsAbort = true;
        }

        /// <summary>
        /// Starting the same instance twice throws from Thread.Start, which is why Executar builds
        /// new instances each time.
        /// </summary>
        public void Start()
        {
            Thread.Start();
        }
    }
}
