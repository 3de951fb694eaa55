CREATE TABLE IF NOT EXISTS TbOpr_PagamentoDinheiro (
  cPagamentoDinheiro DOUBLE NOT NULL,
  cOperacao DOUBLE NULL,
  cOperacaoPagamento DOUBLE NULL,
  cFormaPagamento DOUBLE NULL,
  cCentroCusto DOUBLE NULL,
  Valor DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorPagamento DECIMAL(18,4) NOT NULL DEFAULT 0,
  IsPagamentoConcretizado TINYINT(1) NOT NULL DEFAULT 0,
  Emissao DATETIME NULL,
  PRIMARY KEY (cPagamentoDinheiro)
)
GO
