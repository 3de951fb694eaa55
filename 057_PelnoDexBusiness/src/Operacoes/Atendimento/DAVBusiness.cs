/*
 * Merges several DAVs into one new order and then issues either a DAV or a pre-sale from it; it
 * also returns or duplicates a single DAV. Each public method opens its own entity manager and
 * begins a transaction. It then calls a worker that takes that manager, commits, and on any
 * exception rolls back and rethrows, so all saves of one call are kept together or dropped
 * together. Both merge entry points share the worker Mesclar. They differ only in the closing
 * state they give the new order and in whether AtendimentoBusiness.GerarDAV or
 * PreVendaBusiness.GerarPreVenda finishes the work.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class DAVBusiness
    {


        /// <summary>
        /// Merges the DAVs into a new order, marks that order EncerradoDAV and generates one DAV
        /// for it. The merge, the state change and the DAV creation share one transaction, so a
        /// failure in GerarDAV also undoes the copied items and the cancelled source DAVs.
        /// </summary>
        public static DavVO MesclarEmDAV
            (
            EmpresaVW empresa,
            UsuarioVO usuario,
            ClienteVO cliente,
            VendedorVO vendedor,
            IList<DavVO> davList
            )
        {
            // Assigned only inside the try; if that block throws, the exception leaves the method
            // before the return is reached.
            DavVO mesclado;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var atendimentoVO = Mesclar(em, empresa, usuario, cliente, vendedor, davList);
                    // The closing state is set and saved on the same manager before GerarDAV is
                    // called with the order.
                    atendimentoVO.Estado = AtendimentoEstadoEnum.EncerradoDAV;
                    em.Save(atendimentoVO);
                    mesclado = AtendimentoBusiness.GerarDAV(em, usuario, atendimentoVO);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return mesclado;
        }

        /// <summary>
        /// Same flow as MesclarEmDAV, but the new order is closed as EncerradoPreVenda and a
        /// pre-sale is generated. GerarPreVenda first checks through HasPreVendaValida that the new
        /// order has no live pre-sale, then sets and saves EncerradoPreVenda on the order again.
        /// </summary>
        public static PreVendaVO MesclarEmPreVenda
            (
            EmpresaVW empresa,
            UsuarioVO usuario,
            ClienteVO cliente,
            VendedorVO vendedor,
            IList<DavVO> davList
            )
        {
            PreVendaVO preVenda;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var atendimentoVO = Mesclar(em, empresa, usuario, cliente, vendedor, davList);
                    atendimentoVO.Estado = AtendimentoEstadoEnum.EncerradoPreVenda;
                    em.Save(atendimentoVO);
                    preVenda = PreVendaBusiness.GerarPreVenda(em, usuario, atendimentoVO);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return preVenda;
        }

        /// <summary>
        /// Returns the entry keyed 64 in Repository.RelatoriosById; the key is fixed here and is
        /// not taken from any argument.
        /// </summary>
        public static RelatorioVO GetRelatorioDAV()
        {
            return Repository.RelatoriosById[64];
        }

        public static void RetornarDAV(DavVO dav, UsuarioVO usuario, EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    RetornarDAV(em, dav, usuario, empresa);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        private static void RetornarDAV(IEntityManager em, DavVO dav, UsuarioVO usuario, EmpresaVO empresa)
        {
            // The DAV is loaded before its order, since the order is reached through
            // dav.Atendimento.
            dav.MakeLoaded();
            dav.Atendimento.MakeLoaded();

            dav.Estado = DAVEstadoEnum.Retornado;
            dav.DataHoraRetornado = DateTime.Now;
            dav.UsuarioRetornado = usuario;

            // The order goes back to Aberto, recording who reopened it and when; each DateTime.Now
            // call reads the clock on its own.
            dav.Atendimento.Estado = AtendimentoEstadoEnum.Aberto;
            dav.Atendimento.DataHoraRetornado = DateTime.Now;
            dav.Atendimento.UsuarioRetornado = usuario;

            // Each Save names the properties to write, so only the state, return time and
            // returning user are stored; the order is saved before the DAV.
            em.Save(dav.Atendimento, () => dav.Atendimento.Estado, () => dav.Atendimento.DataHoraRetornado, () => dav.Atendimento.UsuarioRetornado);
            em.Save(dav, () => dav.Estado, () => dav.DataHoraRetornado, () => dav.UsuarioRetornado);
        }

        /// <summary>
        /// Creates a copy of the DAV's order and a new DAV for that copy in one transaction; this
        /// code does not change the source DAV.
        /// </summary>
        public static void DuplicarDAV(DavVO dav, UsuarioVO usuario, EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    DuplicarDAV(em, dav, usuario, empresa);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void DuplicarDAV(IEntityManager em, DavVO dav, UsuarioVO usuario, EmpresaVO empresa)
        {
            // FillEntity returns the DAV with the order's id, company, seller, client and type
            // filled. The result replaces the local parameter only, so the caller's reference is
            // left as it was.
            dav = EntityUtils.FillEntity<DavVO>(dav, ExpressionList.New(() => dav.Atendimento.Id
                                                                    , () => dav.Atendimento.Empresa.Id
                                                                    , () => dav.Atendimento.Vendedor.Id
                                                                    , () => dav.Atendimento.Cliente.Id
                                                                    , () => dav.Atendimento.Tipo));

            ClienteVW clienteVW;

            // An order without a client falls back to the company's general consumer client. If
            // that is not configured either, the method throws before it has saved anything.
            if (dav.Atendimento.Cliente != null)
            {
                clienteVW = ClienteBusiness.GetClienteVW(dav.Atendimento.Cliente);
            }
            else
            {
                clienteVW = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresa);
            }

            if (clienteVW == null)
            {
                throw new Exception("É necessário configurar um Cliente Consumidor para iniciar atendimentos.");
            }

            // The copy keeps the source order's seller and takes the resolved client view.
            AtendimentoVO atendimento = AtendimentoBusiness.DuplicarAtendimento(em, empresa, usuario, clienteVW, dav.Atendimento.Vendedor, dav.Atendimento, false);

            // The DAV returned by GerarDAV is not passed back to the caller.
            AtendimentoBusiness.GerarDAV(em, usuario, atendimento);
        }

        /// <summary>
        /// Opens one new order for the client and seller with a copy of every item of the DAVs'
        /// orders; each DAV is then cancelled and its order closed without conclusion, as a merged
        /// pre-sale is.
        /// </summary>
        private static AtendimentoVO Mesclar(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, ClienteVO cliente, VendedorVO vendedor, IList<DavVO> davList)
        {
            // The new order's type comes from the first DAV only. First throws on an empty list,
            // so davList must hold at least one DAV.
            AtendimentoVO atendimentoDestino = AtendimentoBusiness.GravarNovoAtendimento(em, empresa, usuario, cliente, vendedor, davList.First().Atendimento.Tipo);

            foreach (DavVO dav in davList)
            {
                // Only the entries returned by GetAtendimentoItems are carried across. Each one is
                // unloaded, given a null Id and pointed at the destination order before it is
                // saved.
                foreach (var origItem in AtendimentoBusiness.GetAtendimentoItems(em, dav.Atendimento))
                {
                    origItem.MakeUnloaded();
                    origItem.Id = null;
                    origItem.Atendimento = atendimentoDestino;
                    em.Save(origItem);
                }

                // The DAV is loaded before its Atendimento is used; the two saves that follow
                // write only the Estado property of each.
                dav.MakeLoaded();
                dav.Estado = DAVEstadoEnum.Cancelado;
                dav.Atendimento.Estado = AtendimentoEstadoEnum.CanceladoSemConclusao;
                em.Save(dav, () => dav.Estado);
                em.Save(dav.Atendimento, () => dav.Atendimento.Estado);
            }

            return atendimentoDestino;
        }
    }
}
