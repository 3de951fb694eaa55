CREATE TABLE IF NOT EXISTS TbCad_FinanceiroBandeiraCartao (
  cBandeiraCartao DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  Bandeira VARCHAR(30) NULL,
  IsDebito TINYINT(1) NULL,
  IsCredito TINYINT(1) NULL,
  cRedeCartao DOUBLE NULL,
  PRIMARY KEY (cBandeiraCartao)
)
GO
