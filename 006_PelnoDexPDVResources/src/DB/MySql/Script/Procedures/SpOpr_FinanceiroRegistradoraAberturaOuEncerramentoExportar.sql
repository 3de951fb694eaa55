CREATE PROCEDURE SpOpr_FinanceiroRegistradoraAberturaOuEncerramentoExportar()
BEGIN
  SELECT A.cRegistradoraAbertura,
         A.Encerrada,
         A.Exportada AS AberturaExportada,
         COALESCE(E.Exportado, 0) AS EncerramentoExportado
    FROM TbOpr_FinanceiroRegistraAbert A
    LEFT JOIN TbOpr_FinanceiroRegistraEncer E ON E.cRegistradoraAbertura = A.cRegistradoraAbertura
   WHERE A.Exportada = 0
      OR (A.Encerrada = 1 AND COALESCE(E.Exportado, 0) = 0)
   ORDER BY A.cRegistradoraAbertura;
END
GO
