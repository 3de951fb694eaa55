CREATE OR REPLACE VIEW VwCad_FinanceiroContaBancariaPix AS
SELECT C.*
  FROM TbCad_FinanceiroContaBancaria C
 WHERE COALESCE(C.ChavePix, '') <> ''
GO
