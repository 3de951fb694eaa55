CREATE TABLE IF NOT EXISTS TbOpr_AtendimentoItemAdicTemp (
  cAtendimento DOUBLE NOT NULL,
  cAtendimentoItem INT NOT NULL,
  cAtendimentoItemAdicional DOUBLE NOT NULL,
  cProdutoAdicionalCategoriaItem DOUBLE NOT NULL DEFAULT 0,
  cProdutoAdicional DOUBLE NOT NULL DEFAULT 0,
  ProdutoAdicionalDescricao VARCHAR(255) NULL,
  cProdutoBase DOUBLE NULL,
  QtdeEmbalagem DECIMAL(18,4) NOT NULL DEFAULT 0,
  cProdutoAdicCatgItemModificador DOUBLE NULL,
  cProdutoAdicionalModificador DOUBLE NULL,
  ProdutoAdicionalModDescricao VARCHAR(255) NULL,
  cProdutoModificador DOUBLE NULL,
  QtdeEmbalagemModificador DECIMAL(18,4) NOT NULL DEFAULT 0,
  ProdutoAdicionalTipo INT NOT NULL DEFAULT 0,
  ProdutoAdicionalTipoDescricao VARCHAR(255) NULL,
  Quantidade DECIMAL(18,4) NOT NULL DEFAULT 0,
  Valor DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorTotal DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (cAtendimento, cAtendimentoItem, cAtendimentoItemAdicional)
)
GO
