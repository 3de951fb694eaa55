CREATE TABLE IF NOT EXISTS TbOpr_VendaPagamentoChequeParc (
  cVenda DOUBLE NULL,
  cFormaPagamento DOUBLE NULL,
  cVendaPagamento DOUBLE NULL,
  Parcela INT NOT NULL,
  Emissao DATETIME NULL,
  Vencimento DATETIME NULL,
  Valor DECIMAL(18,4) NOT NULL DEFAULT 0,
  cBanco DOUBLE NULL,
  Agencia VARCHAR(20) NULL,
  NumeroConta VARCHAR(20) NULL,
  NumeroCheque VARCHAR(20) NULL,
  TitularCpfCnpj VARCHAR(14) NULL,
  TitularNome VARCHAR(60) NULL,
  TitularFone VARCHAR(15) NULL,
  PRIMARY KEY (Parcela)
)
GO
