CREATE PROCEDURE SpOpr_UltimaData()
BEGIN
  SELECT MAX(D.Data) AS Data
    FROM (SELECT MAX(V.DataHora) AS Data FROM TbOpr_Venda V
          UNION ALL
          SELECT MAX(A.DataHoraAbertura) FROM TbOpr_FinanceiroRegistraAbert A
          UNION ALL
          SELECT MAX(O.DataHora) FROM TbOpr_Operacao O) D;
END
GO
