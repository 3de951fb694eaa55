CREATE TABLE IF NOT EXISTS TbCad_FinanceiroRedeCartao (
  cRedeCartao DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  Rede VARCHAR(30) NULL,
  Cnpj VARCHAR(14) NULL,
  PRIMARY KEY (cRedeCartao)
)
GO
