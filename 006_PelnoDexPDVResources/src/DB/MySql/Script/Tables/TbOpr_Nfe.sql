CREATE TABLE IF NOT EXISTS TbOpr_NFe (
  Modelo VARCHAR(2) NOT NULL,
  Serie VARCHAR(3) NOT NULL,
  NumeroNF VARCHAR(9) NOT NULL,
  cVenda DOUBLE NULL,
  CodigoNF VARCHAR(8) NULL,
  Chave VARCHAR(44) NULL,
  TipoEmissao VARCHAR(1) NULL,
  XmlNFe LONGTEXT NULL,
  NumeroRecibo VARCHAR(15) NULL,
  NumeroProtocolo VARCHAR(15) NULL,
  XmlProcessoNFe LONGTEXT NULL,
  NumeroProtocoloCancelamento VARCHAR(15) NULL,
  XmlProcessoCancelamentoNFe LONGTEXT NULL,
  Status INT NULL,
  Motivo VARCHAR(1000) NULL,
  PRIMARY KEY (Modelo, Serie, NumeroNF)
)
GO
