CREATE TABLE IF NOT EXISTS TbCad_LocalizacaoComanda (
  cLocalizacaoComanda DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  Numero INT NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cLocalizacaoComanda)
)
GO
