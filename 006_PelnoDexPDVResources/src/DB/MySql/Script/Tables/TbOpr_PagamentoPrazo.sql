CREATE TABLE IF NOT EXISTS TbOpr_PagamentoPrazo (
  cPagamentoPrazo DOUBLE NOT NULL,
  cOperacao DOUBLE NULL,
  cOperacaoPagamento DOUBLE NULL,
  cFormaPagamento DOUBLE NULL,
  cCentroCusto DOUBLE NULL,
  Valor DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorPagamento DECIMAL(18,4) NOT NULL DEFAULT 0,
  IsPagamentoConcretizado TINYINT(1) NOT NULL DEFAULT 0,
  Emissao DATETIME NULL,
  QtdeParcelas INT NOT NULL DEFAULT 0,
  Parcela INT NOT NULL DEFAULT 0,
  Vencimento DATETIME NULL,
  cCliente DOUBLE NULL,
  IsInlcuirMovimentacaoRegistradora TINYINT(1) NOT NULL DEFAULT 0,
  NumeroDocumento VARCHAR(80) NULL,
  PRIMARY KEY (cPagamentoPrazo)
)
GO
