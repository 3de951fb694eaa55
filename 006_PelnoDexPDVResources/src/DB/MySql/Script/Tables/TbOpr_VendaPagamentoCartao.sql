CREATE TABLE IF NOT EXISTS TbOpr_VendaPagamentoCartao (
  cVenda DOUBLE NOT NULL,
  cFormaPagamento DOUBLE NOT NULL,
  cVendaPagamento DOUBLE NOT NULL,
  cRedeCartao DOUBLE NULL,
  cBandeiraCartao DOUBLE NULL,
  QtdeParcelas INT NOT NULL DEFAULT 0,
  NrAutorizacao VARCHAR(20) NULL,
  NrDoc VARCHAR(60) NULL,
  NrCartao VARCHAR(60) NULL,
  Rede VARCHAR(60) NULL,
  Administradora VARCHAR(60) NULL,
  Fone VARCHAR(15) NULL,
  ImagemArquivo TEXT NULL,
  ImagemComprovante1 TEXT NULL,
  ImagemComprovante2 TEXT NULL,
  IsTef TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (cVenda, cFormaPagamento, cVendaPagamento)
)
GO
