CREATE TABLE IF NOT EXISTS TbOpr_EpharmaTransacao (
  cTransacao DOUBLE NOT NULL,
  cOperacao DOUBLE NULL,
  cVenda DOUBLE NULL,
  DataHora DATETIME NULL,
  Transacao VARCHAR(4) NULL,
  TipoTransacao VARCHAR(10) NULL,
  CodigoFarmacia VARCHAR(20) NULL,
  CodigoConvenio VARCHAR(20) NULL,
  NumeroCartao VARCHAR(20) NULL,
  XmlEnvio TEXT NULL,
  XmlRetorno TEXT NULL,
  CodigoResposta VARCHAR(5) NULL,
  Mensagem VARCHAR(100) NULL,
  NSUHost VARCHAR(20) NULL,
  Usuario VARCHAR(60) NULL,
  PRIMARY KEY (cTransacao)
)
GO
