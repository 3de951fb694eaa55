/*
 * Converts between the PelnoDex domain entities and views (VO/VW types) and the shared DTOs sent
 * to the mobile app, as extension methods. Most methods go one way, from entity to DTO: they copy
 * scalar fields, use null-conditional chains so a missing related entity becomes a null field, and
 * flatten nested objects into flat properties. Each list method loops over its input, calls the
 * single-item converter in order and returns a new List. Only the additional-item mapping also
 * goes the other way, from DTO to VO, rebuilding entity references from the ids the client sends.
 */
using Veltatec.Mobile.Gourmet.Shared.Enums.Cadastros.Produto;
using Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Comanda;
using Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Empresa;
using Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.PontoVenda;
using Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Produto;
using Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Vendedor;
using Veltatec.Mobile.Gourmet.Shared.Models.Operacoes.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Produto;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;

namespace Veltatec.Mobile.Gourmet.Web.Extensions
{
    /// <summary>
    /// Internal, so these conversions are available only inside this web assembly.
    /// </summary>
    internal static class EntityExtensions
    {
        /// <summary>
        /// Id is read with .Value, so the entity must already carry an id; the company name is null
        /// when either the legal-person record or its person record is missing.
        /// </summary>
        public static EmpresaDto ToEmpresaDto(this EmpresaVO vo)
        {
            return new EmpresaDto
            {
                Id = vo.Id.Value,
                NomeRazao = vo.PessoaJuridica?.Pessoa?.NomeRazao
            };
        }

        public static PontoVendaDto ToPontoVendaDto(this PontoVendaVO vo)
        {
            return new PontoVendaDto
            {
                Id = vo.Id.Value,
                Descricao = vo.Descricao
            };
        }

        #region Produto

        /// <summary>
        /// Checksum is null when the group has no uploaded file, which lets the client tell a group
        /// without an image apart from one with an image.
        /// </summary>
        public static ProdutoGrupoDto ToProdutoGrupoDto(this ProdutoGrupoVW vo)
        {
            return new ProdutoGrupoDto
            {
                Id = vo.Id.Value,
                Descricao = vo.Descricao,
                Checksum = vo.ArquivoUpload?.Checksum
            };
        }

        /// <summary>
        /// Keeps input order and returns an empty list for an empty input; a null list throws,
        /// because foreach dereferences it.
        /// </summary>
        public static System.Collections.Generic.IList<ProdutoGrupoDto> ToProdutoGrupoDtoList(this System.Collections.Generic.IList<ProdutoGrupoVW> voList)
        {
            var dtoList = new System.Collections.Generic.List<ProdutoGrupoDto>();
            foreach (var vo in voList)
            {
                dtoList.Add(vo.ToProdutoGrupoDto());
            }
            return dtoList;
        }

        /// <summary>
        /// Nullable stock and price collapse to zero before the cast to decimal; for example a null
        /// PrecoVenda becomes 0m and a stored 12.5 becomes 12.5m, so the DTO never carries a null
        /// stock or price.
        /// </summary>
        public static ProdutoDto ToProdutoDto(this ProdutoConsultaGourmetVW vo)
        {
            return new ProdutoDto
            {
                Id = vo.Id.Value,
                Descricao = vo.Descricao,
                Unidade = vo.Unidade,
                ProdutoId = vo.Produto,
                GrupoId = vo.Grupo,
                EstoqueAtual = (decimal)vo.EstoqueAtual.GetValueOrDefault(),
                PrecoVenda = (decimal)vo.PrecoVenda.GetValueOrDefault(),
                Checksum = vo.Arquivo?.Checksum,
                ProdutoAdicionalCategoriaId = vo.ProdutoAdicionalCategoria,
                PermiteQtdFracionada = vo.PermiteQtdFracionadaNaVenda
            };
        }

        /// <summary>
        /// Same loop as the other list converters: one ProdutoDto per view row, in the same order.
        /// </summary>
        public static System.Collections.Generic.IList<ProdutoDto> ToProdutoDtoList(this System.Collections.Generic.IList<ProdutoConsultaGourmetVW> voList)
        {
            var dtoList = new System.Collections.Generic.List<ProdutoDto>();
            foreach (var vo in voList)
            {
                dtoList.Add(vo.ToProdutoDto());
            }
            return dtoList;
        }

        /// <summary>
        /// ProdutoAdicional is dereferenced directly, so it must be loaded; only the base packaging
        /// and the modifier category are read through ?. and may be absent, in which case their ids
        /// and description become null.
        /// </summary>
        public static ProdutoAdicionalCategoriaItemDto ToProdutoAdicionalCategoriaItemDto(this ProdutoAdicionalCategoriaItemVO vo)
        {
            ProdutoAdicionalCategoriaItemDto dto = new ProdutoAdicionalCategoriaItemDto
            {
                Id = vo.Id.Value,
                ProdutoAdicionalId = vo.ProdutoAdicional.Id.Value,
                ProdutoAdicionalDescricao = vo.ProdutoAdicional.Descricao,
                ProdutoEmbalagemBaseId = vo.ProdutoAdicional.ProdutoEmbalagemBase?.Id,
                ProdutoEmbalagemBaseDescricao = vo.ProdutoAdicional.ProdutoEmbalagemBase?.Descricao,
                QtdeEmbalagem = vo.ProdutoAdicional.QtdeEmbalagem,
                IsAdicional = vo.ProdutoAdicional.IsAdicional,
                PrecoAdicional = vo.ProdutoAdicional.PrecoAdicional,
                IsAceitaMultiplosAdicionais = vo.ProdutoAdicional.IsAceitaMultiplosAdicionais,
                IsRemovedor = vo.ProdutoAdicional.IsRemovedor,
                DescontoRemovedor = vo.ProdutoAdicional.DescontoRemovedor,
                IsAceitaMultiplosRemovedores = vo.ProdutoAdicional.IsAceitaMultiplosRemovedores,
                IsModificador = vo.ProdutoAdicional.IsModificador,
                PrecoModificador = vo.ProdutoAdicional.PrecoModificador,
                ProdutoAdicionalCategoriaModificadorId = vo.ProdutoAdicional.ProdutoAdicionalCategoriaModificador?.Id
            };
            return dto;
        }

        /// <summary>
        /// Maps each category item in turn; the result has exactly as many entries as the input.
        /// </summary>
        public static System.Collections.Generic.IList<ProdutoAdicionalCategoriaItemDto> ToProdutoAdicionalCategoriaItemDtoList(this System.Collections.Generic.IList<ProdutoAdicionalCategoriaItemVO> voList)
        {
            var dtoList = new System.Collections.Generic.List<ProdutoAdicionalCategoriaItemDto>();
            foreach (var vo in voList)
            {
                dtoList.Add(vo.ToProdutoAdicionalCategoriaItemDto());
            }
            return dtoList;
        }

        #endregion

        /// <summary>
        /// Seller name comes from the natural-person record's person and is null if either link is
        /// missing; Senha is copied exactly as stored on the entity.
        /// </summary>
        public static VendedorDto ToVendedorDto(this VendedorVO vo)
        {
            return new VendedorDto
            {
                Id = vo.Id.Value,
                Nome = vo.PessoaFisica?.Pessoa?.NomeRazao,
                Senha = vo.Senha
            };
        }

        #region Comanda

        /// <summary>
        /// Flattens the tab view and its current service (Atendimento) into one DTO. When there is
        /// no Atendimento, every Atendimento* field is null, and the state is cast from its enum to
        /// an int only when it exists. The customer phone is read from the view's own Cliente
        /// rather than from the Atendimento's customer, and the totals and item count are copied
        /// from the view unchanged.
        /// </summary>
        public static ComandaDto ToComandaDto(this ComandaVW vo)
        {
            var dto = new ComandaDto
            {
                Id = vo.Id.Value,
                Descricao = vo.Descricao,
                Numero = vo.Numero,
                IsBloqueado = vo.IsBloqueado,
                IsEntrega = vo.IsEntrega,
                AtendimentoId = vo.Atendimento?.Id,
                AtendimentoEstado = vo.Atendimento?.Estado == null ? default(int?) : (int)vo.Atendimento.Estado,
                AtendimentoComprador = vo.Atendimento?.Comprador,
                AtendimentoData = vo.Atendimento?.DataHora,
                AtendimentoHora = vo.Atendimento?.Hora,
                AtendimentoClienteId = vo.Atendimento?.Cliente?.Id,
                AtendimentoClienteNome = vo.Atendimento?.Cliente?.Pessoa?.NomeRazao,
                AtendimentoClienteCpfCnpj = vo.Atendimento?.Cliente?.Pessoa?.CpfCnpj,
                AtendimentoClienteFone = vo.Cliente?.Fone?.Fone,
                AtendimentoClienteFoto = vo.FotoCliente,
                AtendimentoLocalizacaoId = vo.Atendimento?.LocalizacaoComanda?.Id,
                AtendimentoLocalizacaoDescricao = vo.Atendimento?.LocalizacaoComanda?.Descricao,
                ValorTotalItens = vo.ValorTotalItens,
                ValorTotalServicos = vo.ValorTotalServicos,
                QtdItens = vo.QtdItens
            };

            return dto;
        }

        #endregion

        #region AtendimentoMesaPedido

        //pedido
        public static System.Collections.Generic.IList<AtendimentoItemDto> ToAtendimentoItemDtoList(this System.Collections.Generic.IList<AtendimentoItemVO> voList)
        {
            // Converts each service item in order through ToAtendimentoItemDto.
            System.Collections.Generic.List<AtendimentoItemDto> dtoList = new System.Collections.Generic.List<AtendimentoItemDto>();
            foreach (var vo in voList)
            {
                dtoList.Add(vo.ToAtendimentoItemDto());
            }
            return dtoList;
        }

        /// <summary>
        /// Missing related records fall back differently: a missing table order
        /// (AtendimentoMesaPedido) reads as not sent and not cancelled, a missing packaging or
        /// product reads as not allowing fractional quantities, and ids become null.
        /// </summary>
        public static AtendimentoItemDto ToAtendimentoItemDto(this AtendimentoItemVO vo)
        {
            AtendimentoItemDto dto = new AtendimentoItemDto
            {
                Id = vo.Id.Value,
                AtendimentoId = vo.Atendimento?.Id,
                Descricao = vo.Descricao,
                Estado = (int)vo.Estado,
                Quantidade = vo.Quantidade,
                ValorUnitarioLiquido = vo.ValorUnitarioLiquido,
                ValorTotalLiquido = vo.ValorTotalLiquido,
                AtendimentoMesaPedidoIsEnviado = vo.AtendimentoMesaPedido?.IsEnviado ?? false,
                AtendimentoMesaPedidoDataCriacao = vo.AtendimentoMesaPedido?.DataCriacao,
                AtendimentoMesaPedidoDataEnvio = vo.AtendimentoMesaPedido?.DataEnvio,
                AtendimentoMesaPedidoIsCancelado = vo.AtendimentoMesaPedido?.IsCancelado ?? false,
                ProdutoEmbalagemId = vo.ProdutoEmbalagem?.Id,
                ProdutoPermiteQtdFracionadaNaVenda = vo.ProdutoEmbalagem?.Produto?.PermiteQtdFracionadaNaVenda ?? false,
                ProdutoAdicionalCategoriaId = vo.ProdutoEmbalagem?.ProdutoAdicionalCategoria?.Id
            };
            return dto;
        }

        /// <summary>
        /// Despite its name, each element goes through ToProdutoAdicionalDto, which is the
        /// converter for additional-item entities.
        /// </summary>
        public static System.Collections.Generic.IList<AtendimentoItemAdicionalDto> ToAtendimentoItemAdicionalDtoList(this System.Collections.Generic.IList<AtendimentoItemAdicionalVO> voList)
        {
            System.Collections.Generic.List<AtendimentoItemAdicionalDto> dtoList = new System.Collections.Generic.List<AtendimentoItemAdicionalDto>();
            foreach (var vo in voList)
            {
                dtoList.Add(vo.ToProdutoAdicionalDto());
            }
            return dtoList;
        }

        /// <summary>
        /// Builds the scalar part first, then fills the two nested category-item objects: one for
        /// additionals and removers, the other for modifiers. Each one is filled only when the
        /// matching reference exists on the entity.
        /// </summary>
        public static AtendimentoItemAdicionalDto ToProdutoAdicionalDto(this AtendimentoItemAdicionalVO vo)
        {
            // The stored value is turned into the shared ProdutoAdicionalTipo enum through
            // EnumUtils.GetEnumByValue; the reverse mapping in ToAtendimentoItemAdicionalVo
            // converts to the domain's ProdutoAdicionalTipoEnum.
            var produtoAdicionalTipo = EnumUtils.GetEnumByValue<ProdutoAdicionalTipo>(vo.ProdutoAdicionalTipo);

            AtendimentoItemAdicionalDto dto = new AtendimentoItemAdicionalDto
            {
                Id = vo.Id.Value,
                AtendimentoItemId = vo.AtendimentoItem?.Id,
                Quantidade = vo.Quantidade,
                Valor = vo.Valor,
                ValorTotal = vo.ValorTotal,
                ProdutoAdicionalTipo = produtoAdicionalTipo,
                QtdeEmbalagem = vo.QtdeEmbalagem,
                QtdeEmbalagemModificador = vo.QtdeEmbalagemModificador
            };

            //Adicionais/Removedores
            if (vo.ProdutoAdicionalCategoriaItem != null)
            {
                // The product and its base packaging are read with ?. so that a category item
                // without them still maps, leaving those ids and descriptions null.
                var pa = vo.ProdutoAdicionalCategoriaItem.ProdutoAdicional;
                var pe = pa?.ProdutoEmbalagemBase;
                // This block writes into the nested object returned by the DTO's
                // ProdutoAdicionalCategoriaItem property instead of assigning a new instance.
                dto.ProdutoAdicionalCategoriaItem.Id = vo.ProdutoAdicionalCategoriaItem.Id.Value;
                dto.ProdutoAdicionalCategoriaItem.ProdutoAdicionalId = pa?.Id;
                dto.ProdutoAdicionalCategoriaItem.ProdutoAdicionalDescricao = pa?.Descricao;
                dto.ProdutoAdicionalCategoriaItem.ProdutoEmbalagemBaseId = pe?.Id;
                dto.ProdutoAdicionalCategoriaItem.ProdutoEmbalagemBaseDescricao = pe?.Descricao;
            }
            
            //Modificadores
            if (vo.ProdutoAdicionalCategoriaItemModificador != null)
            {
                // Same flattening as the block above, applied to the modifier's category item and
                // written into the separate modifier object on the DTO.
                var pa = vo.ProdutoAdicionalCategoriaItemModificador?.ProdutoAdicional;
                var pe = pa?.ProdutoEmbalagemBase;
                dto.ProdutoAdicionalCategoriaItemModificador.Id = vo.ProdutoAdicionalCategoriaItemModificador.Id.Value;
                dto.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicionalId = pa?.Id;
                dto.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicionalDescricao = pa?.Descricao;
                dto.ProdutoAdicionalCategoriaItemModificador.ProdutoEmbalagemBaseId = pe?.Id;
                dto.ProdutoAdicionalCategoriaItemModificador.ProdutoEmbalagemBaseDescricao = pe?.Descricao;
            }

            return dto;
        }

        /// <summary>
        /// Reverse mapping for items the client sends back. It returns null when the DTO, its
        /// category item or that item's id is missing, so every returned VO references a category
        /// item. Related entities are rebuilt from ids alone through EntityUtils.NewLoaded, and
        /// descriptions carried in the DTO are not copied back.
        /// </summary>
        public static AtendimentoItemAdicionalVO ToAtendimentoItemAdicionalVo(this AtendimentoItemAdicionalDto atendimentoItemAdicionalDto)
        {
            if ((atendimentoItemAdicionalDto?.ProdutoAdicionalCategoriaItem == null) || (atendimentoItemAdicionalDto.ProdutoAdicionalCategoriaItem?.Id == null))
            {
                return null;
            }

            // Only the id crosses back from the DTO; the category item's other fields are not set
            // on this reference.
            var pai = EntityUtils.NewLoaded<ProdutoAdicionalCategoriaItemVO>(atendimentoItemAdicionalDto.ProdutoAdicionalCategoriaItem.Id);

            // Base packaging is optional: with no id on the DTO, the VO's ProdutoEmbalagemBase
            // stays null.
            ProdutoEmbalagemVO pe = null;
            if (atendimentoItemAdicionalDto.ProdutoAdicionalCategoriaItem.ProdutoEmbalagemBaseId != null)
            {
                pe = EntityUtils.NewLoaded<ProdutoEmbalagemVO>(atendimentoItemAdicionalDto.ProdutoAdicionalCategoriaItem.ProdutoEmbalagemBaseId);
            }

            // Modifier references are optional and independent of each other: a DTO may carry the
            // modifier category item, its packaging, both or neither.
            ProdutoAdicionalCategoriaItemVO pai_modificador = null;
            if (atendimentoItemAdicionalDto.ProdutoAdicionalCategoriaItemModificador?.Id != null)
            {
                pai_modificador = EntityUtils.NewLoaded<ProdutoAdicionalCategoriaItemVO>(atendimentoItemAdicionalDto.ProdutoAdicionalCategoriaItemModificador?.Id);
            }

            ProdutoEmbalagemVO pe_modificador = null;
            if (atendimentoItemAdicionalDto.ProdutoAdicionalCategoriaItemModificador?.ProdutoEmbalagemBaseId != null)
            {
                pe_modificador = EntityUtils.NewLoaded<ProdutoEmbalagemVO>(atendimentoItemAdicionalDto.ProdutoAdicionalCategoriaItemModificador.ProdutoEmbalagemBaseId);
            }

            // Converts the DTO's type into the domain enum, the inverse of the conversion in
            // ToProdutoAdicionalDto.
            var tipo = EnumUtils.GetEnumByValue<ProdutoAdicionalTipoEnum>(atendimentoItemAdicionalDto.ProdutoAdicionalTipo);
            
            var vo = new AtendimentoItemAdicionalVO();
            // The id is set through SetEntityId instead of in an object initializer, carrying over
            // the DTO's id (which may be null) onto the new entity.
            vo.SetEntityId(atendimentoItemAdicionalDto.Id);
            vo.ProdutoAdicionalCategoriaItem = pai;
            vo.ProdutoEmbalagemBase = pe;
            vo.ProdutoAdicionalCategoriaItemModificador = pai_modificador;
            vo.ProdutoAdicionalTipo = tipo;
            vo.ProdutoEmbalagemModificador = pe_modificador;
            vo.QtdeEmbalagem = atendimentoItemAdicionalDto.QtdeEmbalagem;
            vo.QtdeEmbalagemModificador = atendimentoItemAdicionalDto.QtdeEmbalagemModificador;
            vo.Quantidade = atendimentoItemAdicionalDto.Quantidade;
            vo.Valor = atendimentoItemAdicionalDto.Valor;
            vo.ValorTotal = atendimentoItemAdicionalDto.ValorTotal;
            return vo;
        }

        /// <summary>
        /// Entries whose DTO lacks a category item id come back as null elements; they are not
        /// removed, so the output has the same length and order as the input.
        /// </summary>
        public static System.Collections.Generic.IList<AtendimentoItemAdicionalVO> ToAtendimentoItemAdicionalVoList(this System.Collections.Generic.IList<AtendimentoItemAdicionalDto> dtoList)
        {
            var voList = new System.Collections.Generic.List<AtendimentoItemAdicionalVO>();
            foreach (var dto in dtoList)
            {
                voList.Add(dto.ToAtendimentoItemAdicionalVo());
            }
            return voList;
        }

        #endregion

    }
}
