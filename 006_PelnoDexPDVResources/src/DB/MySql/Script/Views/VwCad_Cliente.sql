CREATE OR REPLACE VIEW VwCad_Cliente AS
SELECT C.*,
       C.Limite - C.ValorTitulosEmAberto AS LimiteDisponivel
  FROM TbCad_Cliente C
GO
