CREATE TABLE IF NOT EXISTS TbOpr_VendaPagamentoParcela (
  cVenda DOUBLE NOT NULL,
  cFormaPagamento DOUBLE NOT NULL,
  cVendaPagamento DOUBLE NOT NULL,
  Parcela INT NOT NULL,
  Emissao DATETIME NULL,
  Vencimento DATETIME NULL,
  Valor DECIMAL(18,4) NOT NULL DEFAULT 0,
  NumeroDocumento VARCHAR(255) NULL,
  cPortador DOUBLE NULL,
  PRIMARY KEY (cVenda, cFormaPagamento, cVendaPagamento, Parcela)
)
GO
