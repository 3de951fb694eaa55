/*
 * Builds the in-memory catalog of per-user parameter definitions that the rest of the program
 * looks up by key. InitUsuarioParametros first replaces the two static lookup dictionaries with
 * empty ones. It then registers 105 UsuarioParametroVO entries, Ids 1 through 105 in ascending
 * order, each through AddUsuarioParametro, passing the string-keyed dictionary and a string equal
 * to the entry's Key. Every entry is either a Boolean switch, with no entity name and a default
 * text from FormaterUtils.FormatBoolean, or an Object reference, with an encrypted entity type
 * name and a null default. All but one entry take their Menu from Menus by numeric index, so Menus
 * must already be populated before this method runs.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Etiqueta;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using System;
using System.Collections.Generic;

namespace PelnoDex.Core
{
    public static partial class Repository
    {
        /// <summary>
        /// Takes no arguments and returns nothing; its only effect is on the static
        /// UsuarioParametros and UsuarioParametrosById fields and whatever AddUsuarioParametro does
        /// with each entry. Because both fields are reassigned before anything is added, a second
        /// call rebuilds the catalog from scratch rather than merging into the previous one. Each
        /// initializer reads Menus at the moment it runs, so the order of this method relative to
        /// the code that fills Menus matters.
        /// </summary>
        public static void InitUsuarioParametros()
        {
            // A new dictionary is assigned instead of clearing the current one, so code that kept
            // a reference to the earlier instance keeps seeing the old entries; only reads through
            // the field see the rebuilt set. The default string comparer is ordinal and
            // case-sensitive, so a lookup must use the exact casing of each Key, for example
            // "ClienteApenasPorRota" and not "clienteapenasporrota".
            UsuarioParametros = new Dictionary<string, UsuarioParametroVO>();
            // Keyed by double, while every Id given below is a whole-number literal from 1 to 105.
            // This dictionary is only created empty here; it is not handed to AddUsuarioParametro
            // as an argument, since each call below passes only the string-keyed
            // UsuarioParametros.
            UsuarioParametrosById = new Dictionary<double, UsuarioParametroVO>();

            // pesquisa de cliente
            AddUsuarioParametro(UsuarioParametros, "ClienteApenasPorRota", new UsuarioParametroVO()
            {
                Id = 1,
                Menu = Menus[28],
                Descricao = "Pesquisar cliente apenas por rota",
                Key = "ClienteApenasPorRota",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Same shape as the Id 1 entry before it: a Boolean switch under Menus[28] whose
            // default is the FormatBoolean text for false. The string given to AddUsuarioParametro
            // repeats the Key property, as it does in every call here; keep the two identical when
            // editing, otherwise the entry is registered under one string while reporting another
            // as its Key.
            AddUsuarioParametro(UsuarioParametros, "ClienteApenasPorRegiao", new UsuarioParametroVO()
            {
                Id = 2,
                Menu = Menus[28],
                Descricao = "Pesquisar cliente apenas por região",
                Key = "ClienteApenasPorRegiao",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // First Object-typed entry. Instead of a Boolean default it sets EntityFullName to
            // EncryptUtils.Encrypt of ClienteRotaVO's full type name and leaves DefaultValue null,
            // so the definition carries no default value at all. Code reading this parameter has
            // to handle that null rather than expecting a formatted false.
            AddUsuarioParametro(UsuarioParametros, "UsuarioRota", new UsuarioParametroVO()
            {
                Id = 3,
                Menu = Menus[28],
                Descricao = "Rota",
                Key = "UsuarioRota",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(ClienteRotaVO).FullName),
                DefaultValue = null
            });

            // Mirrors the previous entry, with ClienteRegiaoVO as the referenced type. Across Ids
            // 1 to 4 under Menus[28], Ids 1 and 2 are Boolean switches and Ids 3 and 4 are Object
            // references, with the Rota and Regiao suffixes each appearing once in both halves.
            AddUsuarioParametro(UsuarioParametros, "UsuarioRegiao", new UsuarioParametroVO()
            {
                Id = 4,
                Menu = Menus[28],
                Descricao = "Região",
                Key = "UsuarioRegiao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(ClienteRegiaoVO).FullName),
                DefaultValue = null
            });


            // login
            AddUsuarioParametro(UsuarioParametros, "ActLikeAChampz", new UsuarioParametroVO()
            {
                Id = 5,
                Menu = Menus[276],
                Descricao = "Liberar Senha",
                Key = "ActLikeAChampz",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "IfYouJustCould", new UsuarioParametroVO()
            {
                Id = 6,
                Menu = null,
                Descricao = "IfYouJustCould",
                Key = "IfYouJustCould",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });


            // Cadastro
            AddUsuarioParametro(UsuarioParametros, "CadastroEditar", new UsuarioParametroVO()
            {
                Id = 7,
                Menu = Menus[231],
                Descricao = "Editar Cadastros",
                Key = "CadastroEditar",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Ids 7 and 8 use Menus[231]. Ids 41 and 65 further down add more entries to the same
            // menu, so entries that share a menu are not contiguous in Id order, and finding all
            // of a menu's parameters means scanning the whole list.
            AddUsuarioParametro(UsuarioParametros, "CadastroExcluir", new UsuarioParametroVO()
            {
                Id = 8,
                Menu = Menus[231],
                Descricao = "Excluir Cadastros",
                Key = "CadastroExcluir",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });


            // Documento Recebimento
            AddUsuarioParametro(UsuarioParametros, "IncluirContasReceber", new UsuarioParametroVO()
            {
                Id = 9,
                Menu = Menus[207],
                Descricao = "Incluir Contas à Receber",
                Key = "IncluirContasReceber",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Part of an unbroken run from Id 9 to Id 21 that all take Menus[207]. Every entry in
            // that run defaults to false when Boolean or to null when Object.
            AddUsuarioParametro(UsuarioParametros, "EditarContasReceber", new UsuarioParametroVO()
            {
                Id = 10,
                Menu = Menus[207],
                Descricao = "Editar Contas à Receber",
                Key = "EditarContasReceber",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch in the Menus[207] run. Its Descricao text differs from its Key, so
            // code should look it up by the Key string "DocumentoRecebimento" and not by the text
            // shown as its description.
            AddUsuarioParametro(UsuarioParametros, "DocumentoRecebimento", new UsuarioParametroVO()
            {
                Id = 11,
                Menu = Menus[207],
                Descricao = "Receber Contas",
                Key = "DocumentoRecebimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Ids 12, 13 and 14 form a consecutive trio of Boolean switches under Menus[207], all
            // defaulting to false.
            AddUsuarioParametro(UsuarioParametros, "BoletoRemessa", new UsuarioParametroVO()
            {
                Id = 12,
                Menu = Menus[207],
                Descricao = "Remessa de Boletos",
                Key = "BoletoRemessa",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "BoletoRetorno", new UsuarioParametroVO()
            {
                Id = 13,
                Menu = Menus[207],
                Descricao = "Retorno de Boletos",
                Key = "BoletoRetorno",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "BoletoImprimir", new UsuarioParametroVO()
            {
                Id = 14,
                Menu = Menus[207],
                Descricao = "Imprimir Boletos",
                Key = "BoletoImprimir",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // IsTodasRegistradoras (Boolean) is immediately followed by RegistradoraPadrao
            // (Object). The same Boolean-then-Object order repeats for tesourarias at Ids 17 and
            // 18 and for bank accounts at Ids 19 and 20. Nothing in these initializers links the
            // two members of a pair; each is a separate, independent entry.
            AddUsuarioParametro(UsuarioParametros, "IsTodasRegistradoras", new UsuarioParametroVO()
            {
                Id = 15,
                Menu = Menus[207],
                Descricao = "Todas Registradoras",
                Key = "IsTodasRegistradoras",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // The typeof operand is fixed at compile time, and FullName includes the namespace.
            // Moving or renaming FinanceiroRegistradoraVO therefore changes the text passed to
            // EncryptUtils.Encrypt and so the EntityFullName this entry ends up with.
            AddUsuarioParametro(UsuarioParametros, "RegistradoraPadrao", new UsuarioParametroVO()
            {
                Id = 16,
                Menu = Menus[207],
                Descricao = "Registradora Padrão",
                Key = "RegistradoraPadrao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroRegistradoraVO).FullName),
                DefaultValue = null
            });

            AddUsuarioParametro(UsuarioParametros, "IsTodasTesourarias", new UsuarioParametroVO()
            {
                Id = 17,
                Menu = Menus[207],
                Descricao = "Todas Tesourarias",
                Key = "IsTodasTesourarias",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Object entry referring to FinanceiroTesourariaVO, from the Financeiro namespace
            // imported at the top, with a null default like every Object entry in this method.
            AddUsuarioParametro(UsuarioParametros, "TesourariaPadrao", new UsuarioParametroVO()
            {
                Id = 18,
                Menu = Menus[207],
                Descricao = "Tesouraria Padrão",
                Key = "TesourariaPadrao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroTesourariaVO).FullName),
                DefaultValue = null
            });

            AddUsuarioParametro(UsuarioParametros, "IsTodasContasBancarias", new UsuarioParametroVO()
            {
                Id = 19,
                Menu = Menus[207],
                Descricao = "Todas Contas Bancárias",
                Key = "IsTodasContasBancarias",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Closes the third Boolean/Object pair in the Menus[207] run; the referenced type is
            // FinanceiroContaBancariaVO.
            AddUsuarioParametro(UsuarioParametros, "ContaBancariaPadrao", new UsuarioParametroVO()
            {
                Id = 20,
                Menu = Menus[207],
                Descricao = "Conta Bancária Padrão",
                Key = "ContaBancariaPadrao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(FinanceiroContaBancariaVO).FullName),
                DefaultValue = null
            });

            // Id 21 is the last entry of the Id 9 to 21 run under Menus[207]. Later entries for
            // this menu (23 to 25, 30, 47, 56, 57, 81, 84, 89 to 93, 95, 98, 101 and 102) are
            // scattered through the rest of the method.
            AddUsuarioParametro(UsuarioParametros, "CancelarContasReceber", new UsuarioParametroVO()
            {
                Id = 21,
                Menu = Menus[207],
                Descricao = "Cancelar Contas à Receber",
                Key = "CancelarContasReceber",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // The only entry in the catalog that uses Menus[238], so if that menu key is missing
            // from Menus, only this initializer is affected.
            AddUsuarioParametro(UsuarioParametros, "UsaQualquerCredenciado", new UsuarioParametroVO()
            {
                Id = 22,
                Menu = Menus[238],
                Descricao = "Usa qualquer credênciado?",
                Key = "UsaQualquerCredenciado",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // One of three entries in the whole catalog whose default is true; the others are Ids
            // 54 and 101. It still goes through FormatBoolean, so its default is stored in the
            // same formatted form as the false defaults.
            AddUsuarioParametro(UsuarioParametros, "FiltroClienteObrigatorio", new UsuarioParametroVO()
            {
                Id = 23,
                Menu = Menus[207],
                Descricao = "Filtro de cliente obrigatório?",
                Key = "FiltroClienteObrigatorio",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true)
            });

            // Returns to Menus[207] after the single Menus[238] entry; Ids 23, 24 and 25 all
            // belong to that menu.
            AddUsuarioParametro(UsuarioParametros, "MostrarTotaisContasReceber", new UsuarioParametroVO()
            {
                Id = 24,
                Menu = Menus[207],
                Descricao = "Mostra totais das Contas à Receber?",
                Key = "MostrarTotaisContasReceber",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch under Menus[207]. Id 30 later adds a separate switch for recebimentos
            // of another date, and this entry does not reference it.
            AddUsuarioParametro(UsuarioParametros, "CancelarRecebimento", new UsuarioParametroVO()
            {
                Id = 25,
                Menu = Menus[207],
                Descricao = "Cancelar recebimentos?",
                Key = "CancelarRecebimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });


            // Atendimento
            AddUsuarioParametro(UsuarioParametros, "AtendimentoVendedor", new UsuarioParametroVO()
            {
                Id = 26,
                Menu = Menus[265],
                Descricao = "Vendedor",
                Key = "AtendimentoVendedor",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(VendedorVO).FullName),
                DefaultValue = null
            });

            // Ids 26 and 27 open the Menus[265] group. Id 26 just before it is an Object entry
            // whose EntityFullName encrypts VendedorVO's full name; this one is a plain Boolean
            // switch defaulting to false.
            AddUsuarioParametro(UsuarioParametros, "IsOperadorPDV", new UsuarioParametroVO()
            {
                Id = 27,
                Menu = Menus[265],
                Descricao = "É Operador de PDV?",
                Key = "IsOperadorPDV",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Uses Menus[276], the same menu as Id 5. Ids 28, 29, 31 and 32 also take it, even
            // though they are listed under the Atendimento label above. Both contract entries here
            // are Boolean switches defaulting to false.
            AddUsuarioParametro(UsuarioParametros, "EnviarContratoCalsalio", new UsuarioParametroVO()
            {
                Id = 28,
                Menu = Menus[276],
                Descricao = "Enviar Contrato?",
                Key = "EnviarContratoCalsalio",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "AssinarContratoCalsalio", new UsuarioParametroVO()
            {
                Id = 29,
                Menu = Menus[276],
                Descricao = "Assinar Contrato?",
                Key = "AssinarContratoCalsalio",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Id 30 takes Menus[207] and splits the Menus[276] entries, so that group has Ids 28
            // and 29 on one side and Ids 31 and 32 on the other.
            AddUsuarioParametro(UsuarioParametros, "IsCancelarRecebimentoOutraData", new UsuarioParametroVO()
            {
                Id = 30,
                Menu = Menus[207],
                Descricao = "Cancelar Recebimentos de Outra Data",
                Key = "IsCancelarRecebimentoOutraData",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Ids 31 and 32 form an include/edit pair of Boolean switches under Menus[276]; the
            // project group repeats the same include/edit pattern for solicitações (33, 34) and
            // tarefas (37, 38).
            AddUsuarioParametro(UsuarioParametros, "IncluirRelease", new UsuarioParametroVO()
            {
                Id = 31,
                Menu = Menus[276],
                Descricao = "Incluir Release",
                Key = "IncluirRelease",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "EditarRelease", new UsuarioParametroVO()
            {
                Id = 32,
                Menu = Menus[276],
                Descricao = "Editar Release",
                Key = "EditarRelease",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });


            // Projeto
            AddUsuarioParametro(UsuarioParametros, "IncluirSolicitacaoMudanca", new UsuarioParametroVO()
            {
                Id = 33,
                Menu = Menus[359],
                Descricao = "Incluir Solicitação de Mudança",
                Key = "IncluirSolicitacaoMudanca",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Part of the Menus[359] group, Ids 33 to 40. Ids 45 and 46 later join the same menu
            // outside this run.
            AddUsuarioParametro(UsuarioParametros, "EditarSolicitacaoMudanca", new UsuarioParametroVO()
            {
                Id = 34,
                Menu = Menus[359],
                Descricao = "Editar Solicitação de Mudança",
                Key = "EditarSolicitacaoMudanca",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch for atender, sitting between the include/edit pair (33, 34) and the
            // attachment switch (36) of the same solicitação set.
            AddUsuarioParametro(UsuarioParametros, "AtenderSolicitacaoMudanca", new UsuarioParametroVO()
            {
                Id = 35,
                Menu = Menus[359],
                Descricao = "Atender Solicitação de Mudança",
                Key = "AtenderSolicitacaoMudanca",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Attachment switch for solicitações; Id 40 is the matching switch for tarefas under
            // the same menu.
            AddUsuarioParametro(UsuarioParametros, "AnexarArquivoSolicitacaoMudanca", new UsuarioParametroVO()
            {
                Id = 36,
                Menu = Menus[359],
                Descricao = "Anexar Arquivo à Solicitação",
                Key = "AnexarArquivoSolicitacaoMudanca",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Opens the tarefa subset, Ids 37 to 40, within the Menus[359] run.
            AddUsuarioParametro(UsuarioParametros, "IncluirTarefa", new UsuarioParametroVO()
            {
                Id = 37,
                Menu = Menus[359],
                Descricao = "Incluir Tarefa",
                Key = "IncluirTarefa",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "EditarTarefa", new UsuarioParametroVO()
            {
                Id = 38,
                Menu = Menus[359],
                Descricao = "Editar Tarefa",
                Key = "EditarTarefa",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch for lançar release on a tarefa. It is separate from the release
            // include/edit switches, Ids 31 and 32, which use Menus[276].
            AddUsuarioParametro(UsuarioParametros, "ReleaseTarefa", new UsuarioParametroVO()
            {
                Id = 39,
                Menu = Menus[359],
                Descricao = "Lançar Release da Tarefa",
                Key = "ReleaseTarefa",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "AnexarArquivoTarefa", new UsuarioParametroVO()
            {
                Id = 40,
                Menu = Menus[359],
                Descricao = "Anexar Arquivo à Tarefa",
                Key = "AnexarArquivoTarefa",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Although it comes after the project entries, Id 41 uses Menus[231] and completes the
            // include/edit/delete set begun by Ids 7 and 8. From here on, Ids are simply appended
            // in ascending order whatever their menu, so the group labels above no longer describe
            // what follows.
            AddUsuarioParametro(UsuarioParametros, "CadastroIncluir", new UsuarioParametroVO()
            {
                Id = 41,
                Menu = Menus[231],
                Descricao = "Incluir Cadastros",
                Key = "CadastroIncluir",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });
            // Ids 42 and 43 are consecutive Boolean switches under Menus[265], both defaulting to
            // false.
            AddUsuarioParametro(UsuarioParametros, "CancelarPreVenda", new UsuarioParametroVO()
            {
                Id = 42,
                Menu = Menus[265],
                Descricao = "Cancelar Pré-Venda",
                Key = "CancelarPreVenda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });
            AddUsuarioParametro(UsuarioParametros, "DesfazerCancelamento", new UsuarioParametroVO()
            {
                Id = 43,
                Menu = Menus[265],
                Descricao = "Desfazer Cancelamento",
                Key = "DesfazerCancelamento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // First entry for Menus[294]. That menu is also used by Ids 49, 51, 53, 59, 60, 61,
            // 78, 88 and 99, all Boolean switches defaulting to false.
            AddUsuarioParametro(UsuarioParametros, "PrecoCompraConsultaProduto", new UsuarioParametroVO()
            {
                Id = 44,
                Menu = Menus[294],
                Descricao = "Preço de Compra na Consulta Operacional de Produto?",
                Key = "PrecoCompraConsultaProduto",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Returns to Menus[359] for the solicitação set. It is added after the entries it sits
            // beside in meaning, so Id order does not follow the steps of a solicitação.
            AddUsuarioParametro(UsuarioParametros, "AutorizarSolicitacaoMudanca", new UsuarioParametroVO()
            {
                Id = 45,
                Menu = Menus[359],
                Descricao = "Autorizar Solicitação de Mudança",
                Key = "AutorizarSolicitacaoMudanca",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Object entry referring to ProjetoVO, under the same Menus[359] as the project
            // switches; its default is null.
            AddUsuarioParametro(UsuarioParametros, "ProjetoPadrao", new UsuarioParametroVO()
            {
                Id = 46,
                Menu = Menus[359],
                Descricao = "Projeto Padrão",
                Key = "ProjetoPadrao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(ProjetoVO).FullName),
                DefaultValue = null
            });

            AddUsuarioParametro(UsuarioParametros, "AlterarDataRecebimento", new UsuarioParametroVO()
            {
                Id = 47,
                Menu = Menus[207],
                Descricao = "Alterar Data de Recebimentos",
                Key = "AlterarDataRecebimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // First entry for Menus[249]. That menu is reused by Id 50, by the consecutive Ids 70
            // to 75 and by the final entry, Id 105.
            AddUsuarioParametro(UsuarioParametros, "RealizaConferenciaCega", new UsuarioParametroVO()
            {
                Id = 48,
                Menu = Menus[249],
                Descricao = "Realiza Conferência Cega?",
                Key = "RealizaConferenciaCega",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "AjustarEstoque", new UsuarioParametroVO()
            {
                Id = 49,
                Menu = Menus[294],
                Descricao = "Ajustar Estoque",
                Key = "AjustarEstoque",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch under Menus[249], defaulting to false like every entry for that menu.
            AddUsuarioParametro(UsuarioParametros, "EditaNotaAutorizada", new UsuarioParametroVO()
            {
                Id = 50,
                Menu = Menus[249],
                Descricao = "Edita Nota Autorizada?",
                Key = "EditaNotaAutorizada",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "FormarPreco", new UsuarioParametroVO()
            {
                Id = 51,
                Menu = Menus[294],
                Descricao = "Formar Preço",
                Key = "FormarPreco",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Object entry under Menus[265] whose EntityFullName is the encrypted full name of
            // ImpressoraComandaVO; like the other Object entries, it has a null default.
            AddUsuarioParametro(UsuarioParametros, "ImpressoraPadraoComanda", new UsuarioParametroVO()
            {
                Id = 52,
                Menu = Menus[265],
                Descricao = "Impressora",
                Key = "ImpressoraPadraoComanda",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(ImpressoraComandaVO).FullName),
                DefaultValue = null
            });

            AddUsuarioParametro(UsuarioParametros, "SupervisorBalanco", new UsuarioParametroVO()
            {
                Id = 53,
                Menu = Menus[294],
                Descricao = "Supervisor Balanço?",
                Key = "SupervisorBalanco",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // First entry for Menus[409], and one of the three entries that default to true. The
            // other Menus[409] entries, Ids 55, 58, 80, 82 and 83, all default to false.
            AddUsuarioParametro(UsuarioParametros, "AcessarMapaMesa", new UsuarioParametroVO()
            {
                Id = 54,
                Menu = Menus[409],
                Descricao = "Permitir acesso ao mapa de comandas?",
                Key = "AcessarMapaMesa",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true)
            });

            AddUsuarioParametro(UsuarioParametros, "IdentificarCliente", new UsuarioParametroVO()
            {
                Id = 55,
                Menu = Menus[409],
                Descricao = "Permitir identificar clientes?",
                Key = "IdentificarCliente",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Ids 56 and 57 are consecutive Boolean switches under Menus[207].
            AddUsuarioParametro(UsuarioParametros, "EscolherDataTransferencia", new UsuarioParametroVO()
            {
                Id = 56,
                Menu = Menus[207],
                Descricao = "Escolher Data de Transferências",
                Key = "EscolherDataTransferencia",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "EditarExcluirDevolucoesCheque", new UsuarioParametroVO()
            {
                Id = 57,
                Menu = Menus[207],
                Descricao = "Editar e Excluir Devoluções de Cheque",
                Key = "EditarExcluirDevolucoesCheque",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch under Menus[409], defaulting to false unlike the mapa de comandas
            // entry, Id 54, on the same menu.
            AddUsuarioParametro(UsuarioParametros, "AcessarValidacaoIngresso", new UsuarioParametroVO()
            {
                Id = 58,
                Menu = Menus[409],
                Descricao = "Permitir acesso a validação de ingressos?",
                Key = "AcessarValidacaoIngresso",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Ids 59, 60 and 61 are consecutive Boolean switches under Menus[294]. Their keys
            // share the NotaFiscalFornecedor wording, but each is read on its own.
            AddUsuarioParametro(UsuarioParametros, "FormarPrecoNotaFiscalFornecedorContinuamente", new UsuarioParametroVO()
            {
                Id = 59,
                Menu = Menus[294],
                Descricao = "Formar Preço Continuamente? (NF Fornecedor)",
                Key = "FormarPrecoNotaFiscalFornecedorContinuamente",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // The Key is more than fifty characters long; it is matched exactly, case included, so
            // it has to be copied verbatim wherever it is looked up.
            AddUsuarioParametro(UsuarioParametros, "FormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel", new UsuarioParametroVO()
            {
                Id = 60,
                Menu = Menus[294],
                Descricao = "Formar Preço com UN Tributável? (NF Fornecedor)",
                Key = "FormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "FaturarTodosPrecosCompraNotaFiscalFornecedor", new UsuarioParametroVO()
            {
                Id = 61,
                Menu = Menus[294],
                Descricao = "Faturar Todos os Preços de Compra na Nota Fiscal de Fornecedor?",
                Key = "FaturarTodosPrecosCompraNotaFiscalFornecedor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // First entry for Menus[375]. Ids 62 and 63 here and Ids 103 and 104 later are the
            // only entries for that menu.
            AddUsuarioParametro(UsuarioParametros, "EnviarMailPelaImpressaoRelatorio", new UsuarioParametroVO()
            {
                Id = 62,
                Menu = Menus[375],
                Descricao = "Enviar E-Mail Pela Impressão de Relatório?",
                Key = "EnviarMailPelaImpressaoRelatorio",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "EnviarMailParaPessoasDiferentes", new UsuarioParametroVO()
            {
                Id = 63,
                Menu = Menus[375],
                Descricao = "Enviar E-Mail Para Pessoas Diferentes?",
                Key = "EnviarMailParaPessoasDiferentes",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch under Menus[265], back among the sales entries after the two e-mail
            // switches.
            AddUsuarioParametro(UsuarioParametros, "MostrarDescontoMaximoPermitidoProduto", new UsuarioParametroVO()
            {
                Id = 64,
                Menu = Menus[265],
                Descricao = "Mostrar Desconto Máximo Permitido no Produto?",
                Key = "MostrarDescontoMaximoPermitidoProduto",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Fourth and last entry for Menus[231], after Ids 7, 8 and 41.
            AddUsuarioParametro(UsuarioParametros, "NotificacaoSonoraTelaPrincipal", new UsuarioParametroVO()
            {
                Id = 65,
                Menu = Menus[231],
                Descricao = "Notificação Sonora na Tela Principal",
                Key = "NotificacaoSonoraTelaPrincipal",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Opens a run of four Menus[265] switches, Ids 66 to 69, all defaulting to false.
            AddUsuarioParametro(UsuarioParametros, "GerarNfeNfceVenda", new UsuarioParametroVO()
            {
                Id = 66,
                Menu = Menus[265],
                Descricao = "Gerar NFe/NFCe da Venda",
                Key = "GerarNfeNfceVenda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "EstornarVenda", new UsuarioParametroVO()
            {
                Id = 67,
                Menu = Menus[265],
                Descricao = "Estornar Venda",
                Key = "EstornarVenda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Reabrir sits between estornar (67) and cancelar (69) in Id order; each is an
            // independent Boolean switch with no link to the others.
            AddUsuarioParametro(UsuarioParametros, "ReabrirVenda", new UsuarioParametroVO()
            {
                Id = 68,
                Menu = Menus[265],
                Descricao = "Reabrir Venda",
                Key = "ReabrirVenda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "CancelarVenda", new UsuarioParametroVO()
            {
                Id = 69,
                Menu = Menus[265],
                Descricao = "Cancelar Venda",
                Key = "CancelarVenda",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Opens the run of six consecutive Menus[249] entries, Ids 70 to 75, all Boolean
            // switches defaulting to false.
            AddUsuarioParametro(UsuarioParametros, "CancelarNfe", new UsuarioParametroVO()
            {
                Id = 70,
                Menu = Menus[249],
                Descricao = "Cancelar NFe",
                Key = "CancelarNfe",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "CartaCorrecaoNfe", new UsuarioParametroVO()
            {
                Id = 71,
                Menu = Menus[249],
                Descricao = "Carta de Correção NFe",
                Key = "CartaCorrecaoNfe",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "DevolucaoNfe", new UsuarioParametroVO()
            {
                Id = 72,
                Menu = Menus[249],
                Descricao = "Devolução NFe",
                Key = "DevolucaoNfe",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Middle of the Menus[249] run. Adding a new entry for this menu in the middle would
            // mean renumbering every later Id, since the Ids run without gaps.
            AddUsuarioParametro(UsuarioParametros, "GerarNfeReferenciada", new UsuarioParametroVO()
            {
                Id = 73,
                Menu = Menus[249],
                Descricao = "Gerar NFe Referenciada",
                Key = "GerarNfeReferenciada",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "InutilizarNfe", new UsuarioParametroVO()
            {
                Id = 74,
                Menu = Menus[249],
                Descricao = "Inutilizar NFe",
                Key = "InutilizarNfe",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Last of the Ids 70 to 75 run; it differs from Id 74 only by the Faixa part of its
            // Key and Descricao.
            AddUsuarioParametro(UsuarioParametros, "InutilizarFaixaNfe", new UsuarioParametroVO()
            {
                Id = 75,
                Menu = Menus[249],
                Descricao = "Inutilizar Faixa NFe",
                Key = "InutilizarFaixaNfe",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // First entry for Menus[241]. That menu is used only here and by Ids 77 and 79.
            AddUsuarioParametro(UsuarioParametros, "ExigirMotivoDesistenciaAtendimento", new UsuarioParametroVO()
            {
                Id = 76,
                Menu = Menus[241],
                Descricao = "Exigir Motivo Desistência Atendimento",
                Key = "ExigirMotivoDesistenciaAtendimento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Same menu and default as Id 76. Its Key adds the suffix Item, so the two are
            // separate lookups and can be set independently.
            AddUsuarioParametro(UsuarioParametros, "ExigirMotivoDesistenciaAtendimentoItem", new UsuarioParametroVO()
            {
                Id = 77,
                Menu = Menus[241],
                Descricao = "Exigir Motivo Desistência Atendimento Item",
                Key = "ExigirMotivoDesistenciaAtendimentoItem",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch under Menus[294]; the Descricao is phrased as a question, as it is
            // for many of the Boolean entries.
            AddUsuarioParametro(UsuarioParametros, "DetalharHistoricoFormacaoPreco", new UsuarioParametroVO()
            {
                Id = 78,
                Menu = Menus[294],
                Descricao = "Detalhar o Histórico de Formação de Preço?",
                Key = "DetalharHistoricoFormacaoPreco",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Third and last Menus[241] entry. It comes after the Menus[294] entry at Id 78, so
            // that menu's Ids are 76, 77 and 79.
            AddUsuarioParametro(UsuarioParametros, "GerarLogProdutoEmFalta", new UsuarioParametroVO()
            {
                Id = 79,
                Menu = Menus[241],
                Descricao = "Gerar Histórico de Falta de Produto?",
                Key = "GerarLogProdutoEmFalta",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Menus[409] entry; Id 83 later adds a second duplicar switch on the same menu.
            AddUsuarioParametro(UsuarioParametros, "DuplicarProdutoAdicionalCategoria", new UsuarioParametroVO()
            {
                Id = 80,
                Menu = Menus[409],
                Descricao = "Duplicar Produto Adicional Categoria?",
                Key = "DuplicarProdutoAdicionalCategoria",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch under Menus[207], placed between two Menus[409] entries in Id order.
            AddUsuarioParametro(UsuarioParametros, "RealizarTransferenciaFinanceira", new UsuarioParametroVO()
            {
                Id = 81,
                Menu = Menus[207],
                Descricao = "Realizar Transferência Financeira",
                Key = "RealizarTransferenciaFinanceira",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Ids 82 and 83 close the Menus[409] group; both default to false.
            AddUsuarioParametro(UsuarioParametros, "GourmetHabilitarVendaRapida", new UsuarioParametroVO()
            {
                Id = 82,
                Menu = Menus[409],
                Descricao = "Habilitar Venda Rápida?",
                Key = "GourmetHabilitarVendaRapida",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "DuplicarFichaTecnica", new UsuarioParametroVO()
            {
                Id = 83,
                Menu = Menus[409],
                Descricao = "Duplicar Ficha Técnica?",
                Key = "DuplicarFichaTecnica",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch under Menus[207], defaulting to false.
            AddUsuarioParametro(UsuarioParametros, "IncluirSPC", new UsuarioParametroVO()
            {
                Id = 84,
                Menu = Menus[207],
                Descricao = "Incluir SPC?",
                Key = "IncluirSPC",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Ids 85, 86 and 87 are consecutive Menus[265] switches; Id 94 later adds another
            // atendimento-opening switch on the same menu.
            AddUsuarioParametro(UsuarioParametros, "VisualizarAtendimentoDeQualquerVendedor", new UsuarioParametroVO()
            {
                Id = 85,
                Menu = Menus[265],
                Descricao = "Visualizar Atendimento de Qualquer Vendedor",
                Key = "VisualizarAtendimentoDeQualquerVendedor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "AbrirNovoAtendimentoSequencia", new UsuarioParametroVO()
            {
                Id = 86,
                Menu = Menus[265],
                Descricao = "Abrir Novo Atendimento Em Sequência?",
                Key = "AbrirNovoAtendimentoSequencia",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Opening on the Itens tab (87) and, at Id 94, on the Início tab are two separate
            // Boolean keys. Both can be true at once, since nothing here makes them exclusive.
            AddUsuarioParametro(UsuarioParametros, "AbrirAtendimentoNaAbaItens", new UsuarioParametroVO()
            {
                Id = 87,
                Menu = Menus[265],
                Descricao = "Abrir Atendimento na Aba de Itens?",
                Key = "AbrirAtendimentoNaAbaItens",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch under Menus[294]. The Descricao abbreviates words that the Key spells
            // out in full.
            AddUsuarioParametro(UsuarioParametros, "FormacaoPrecoNFFornecedorTabulacaoCustoFuncional", new UsuarioParametroVO()
            {
                Id = 88,
                Menu = Menus[294],
                Descricao = "Formação de Preço NF Fornecedor Tabulação para C. Funcional?",
                Key = "FormacaoPrecoNFFornecedorTabulacaoCustoFuncional",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Opens a run of five Menus[207] switches, Ids 89 to 93. The first three concern the
            // registradora at login and logout, and all default to false.
            AddUsuarioParametro(UsuarioParametros, "AbrirRegistradoraAoLogar", new UsuarioParametroVO()
            {
                Id = 89,
                Menu = Menus[207],
                Descricao = "Perguntar para Abrir Registradora ao Logar?",
                Key = "AbrirRegistradoraAoLogar",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // The Key mentions a different day (DiaDiferente), which the Descricao leaves out;
            // look it up by the Key string.
            AddUsuarioParametro(UsuarioParametros, "EncerrarRegistradoraAoLogarDiaDiferente", new UsuarioParametroVO()
            {
                Id = 90,
                Menu = Menus[207],
                Descricao = "Perguntar para Encerrar Registradora ao Logar?",
                Key = "EncerrarRegistradoraAoLogarDiaDiferente",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "EncerrarRegistradoraAoDeslogar", new UsuarioParametroVO()
            {
                Id = 91,
                Menu = Menus[207],
                Descricao = "Perguntar para Encerrar Registradora ao Deslogar?",
                Key = "EncerrarRegistradoraAoDeslogar",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Ids 92 and 93 are the vale pair of switches under Menus[207].
            AddUsuarioParametro(UsuarioParametros, "LancarValeManual", new UsuarioParametroVO()
            {
                Id = 92,
                Menu = Menus[207],
                Descricao = "Lançar Vale Manual?",
                Key = "LancarValeManual",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "ReimprimirVale", new UsuarioParametroVO()
            {
                Id = 93,
                Menu = Menus[207],
                Descricao = "Reimprimir Vale?",
                Key = "ReimprimirVale",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Counterpart of Id 87 on the same Menus[265]; see that entry for how the two relate.
            AddUsuarioParametro(UsuarioParametros, "AbrirAtendimentoNaAbaInicio", new UsuarioParametroVO()
            {
                Id = 94,
                Menu = Menus[265],
                Descricao = "Abrir Atendimento na Aba de Início?",
                Key = "AbrirAtendimentoNaAbaInicio",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Menus[207] entry placed among Menus[265] entries, again showing that Id order does
            // not follow menu grouping.
            AddUsuarioParametro(UsuarioParametros, "DefinirDataEmissaoImportacaoFaturamento", new UsuarioParametroVO()
            {
                Id = 95,
                Menu = Menus[207],
                Descricao = "Definir Dt de Emissão no Faturamento da Importação Fornecedor?",
                Key = "DefinirDataEmissaoImportacaoFaturamento",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            AddUsuarioParametro(UsuarioParametros, "AlterarTabelaPreco", new UsuarioParametroVO()
            {
                Id = 96,
                Menu = Menus[265],
                Descricao = "Alterar Tabela de Preço?",
                Key = "AlterarTabelaPreco",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Ids 96 and 97 are consecutive Menus[265] switches, both defaulting to false.
            AddUsuarioParametro(UsuarioParametros, "PermitirEditarCondicionais", new UsuarioParametroVO()
            {
                Id = 97,
                Menu = Menus[265],
                Descricao = "Permitir Editar Condicionais?",
                Key = "PermitirEditarCondicionais",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch under Menus[207], defaulting to false.
            AddUsuarioParametro(UsuarioParametros, "EditarTesourariaNaMovimentacao", new UsuarioParametroVO()
            {
                Id = 98,
                Menu = Menus[207],
                Descricao = "Permitir Editar a Tesouraria na Movimentação?",
                Key = "EditarTesourariaNaMovimentacao",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Last entry for Menus[294]. It is a Boolean switch, while the Object entry right
            // after it references EtiquetaVO under a different menu, Menus[265].
            AddUsuarioParametro(UsuarioParametros, "UtilizarEtiquetaInstantanea", new UsuarioParametroVO()
            {
                Id = 99,
                Menu = Menus[294],
                Descricao = "Utilizar Etiqueta Instantânea?",
                Key = "UtilizarEtiquetaInstantanea",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Last Object entry in the catalog. EtiquetaVO comes from the Etiqueta namespace
            // imported at the top, and the default is null, so a user without this parameter set
            // has no etiqueta selected by default.
            AddUsuarioParametro(UsuarioParametros, "EtiquetaPadrao", new UsuarioParametroVO()
            {
                Id = 100,
                Menu = Menus[265],
                Descricao = "Etiqueta Padrão",
                Key = "EtiquetaPadrao",
                TypeCode = TypeCode.Object,
                EntityFullName = EncryptUtils.Encrypt(typeof(EtiquetaVO).FullName),
                DefaultValue = null
            });

            // Third entry whose default is true, after Ids 23 and 54. Changing it to false would
            // change the starting value of this switch for everyone who has no value of their own.
            AddUsuarioParametro(UsuarioParametros, "PedirSupervisorInclusaoRegistradora", new UsuarioParametroVO()
            {
                Id = 101,
                Menu = Menus[207],
                Descricao = "Pedir Supervisor em Inclusões nas Registradoras",
                Key = "PedirSupervisorInclusaoRegistradora",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(true)
            });

            // Menus[207] entry distinct from Id 24: this key covers the totals of all contas à
            // receber, while Id 24 covers showing totals in general, and both default to false.
            AddUsuarioParametro(UsuarioParametros, "MostrarTotaisDeTodasContasReceber", new UsuarioParametroVO()
            {
                Id = 102,
                Menu = Menus[207],
                Descricao = "Mostrar Totais de Todas as Contas à Receber",
                Key = "MostrarTotaisDeTodasContasReceber",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Ids 103 and 104 are the second pair of Menus[375] entries, after Ids 62 and 63.
            AddUsuarioParametro(UsuarioParametros, "ImprimirRelatoriosPeloServidor", new UsuarioParametroVO()
            {
                Id = 103,
                Menu = Menus[375],
                Descricao = "Imprimir relatórios pelo servidor?",
                Key = "ImprimirRelatoriosPeloServidor",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Boolean switch under Menus[375], defaulting to false.
            AddUsuarioParametro(UsuarioParametros, "AbrirTelaImpressaoBrowserAutomaticamente", new UsuarioParametroVO()
            {
                Id = 104,
                Menu = Menus[375],
                Descricao = "Abrir tela de impressão do Browser automaticamente?",
                Key = "AbrirTelaImpressaoBrowserAutomaticamente",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });

            // Final entry, Id 105, under Menus[249]. It pairs with Id 48 on the same menu, both
            // Boolean switches. Ids run without gaps from 1 to 105, so a new entry keeping that
            // sequence would take 106, with a Key not yet used, since the string dictionary is
            // keyed by it.
            AddUsuarioParametro(UsuarioParametros, "RealizaConferenciaCegaPorQuantidade", new UsuarioParametroVO()
            {
                Id = 105,
                Menu = Menus[249],
                Descricao = "Realiza Conferência Cega por Quantidade?",
                Key = "RealizaConferenciaCegaPorQuantidade",
                TypeCode = TypeCode.Boolean,
                EntityFullName = null,
                DefaultValue = FormaterUtils.FormatBoolean(false)
            });
        }
    }
}
