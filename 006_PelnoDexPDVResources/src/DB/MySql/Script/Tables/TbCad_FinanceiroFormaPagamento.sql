CREATE TABLE IF NOT EXISTS TbCad_FinanceiroFormaPagamento (
  cFormaPagamento DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  cMeioPagamento DOUBLE NULL,
  QtdeParcelas INT NOT NULL DEFAULT 0,
  DiasEntreParcelas INT NOT NULL DEFAULT 0,
  Mensal TINYINT(1) NOT NULL DEFAULT 0,
  Formula VARCHAR(100) NULL,
  UsaMaxParcelas TINYINT(1) NOT NULL DEFAULT 0,
  AcrescimoPercentual DECIMAL(18,4) NOT NULL DEFAULT 0,
  RequerSenhaSuper TINYINT(1) NOT NULL DEFAULT 0,
  PermitePrecoAtacado TINYINT(1) NOT NULL DEFAULT 0,
  CartaoDebito TINYINT(1) NOT NULL DEFAULT 0,
  CartaoCredito TINYINT(1) NOT NULL DEFAULT 0,
  cEmpresa INT NULL,
  PRIMARY KEY (cFormaPagamento)
)
GO
