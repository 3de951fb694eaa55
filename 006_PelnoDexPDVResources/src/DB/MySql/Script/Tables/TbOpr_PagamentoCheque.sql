CREATE TABLE IF NOT EXISTS TbOpr_PagamentoCheque (
  cPagamentoCheque DOUBLE NOT NULL,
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
  cBanco DOUBLE NULL,
  Agencia VARCHAR(20) NULL,
  NumeroConta VARCHAR(20) NULL,
  NumeroCheque VARCHAR(20) NULL,
  TitularCpfCnpj VARCHAR(14) NULL,
  TitularNome VARCHAR(60) NULL,
  TitularFone VARCHAR(15) NULL,
  PRIMARY KEY (cPagamentoCheque)
)
GO
