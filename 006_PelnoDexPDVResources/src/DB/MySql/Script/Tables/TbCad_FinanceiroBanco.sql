CREATE TABLE IF NOT EXISTS TbCad_FinanceiroBanco (
  cBanco DOUBLE NOT NULL,
  Descricao VARCHAR(60) NULL,
  PRIMARY KEY (cBanco)
)
GO
