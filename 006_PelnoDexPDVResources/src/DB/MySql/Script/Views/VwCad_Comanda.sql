CREATE OR REPLACE VIEW VwCad_Comanda AS
SELECT
       C.cComanda,
       C.Descricao,
       C.Numero,
       C.IsBloqueada,
       C.IsEntrega,
       C.cEmpresa,
       CASE WHEN EXISTS (SELECT 1 FROM TbOpr_AtendimentoTemp A WHERE A.cComanda = C.cComanda) THEN 1 ELSE 0 END AS Estado
  FROM TbCad_Comanda C
GO
