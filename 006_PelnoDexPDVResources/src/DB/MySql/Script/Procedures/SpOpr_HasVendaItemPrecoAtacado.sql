CREATE PROCEDURE SpOpr_HasVendaItemPrecoAtacado(IN pVendaId DOUBLE)
BEGIN
  SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END AS HasPrecoAtacado,
         COALESCE(SUM(A.PrecoVendaTotal - A.PrecoAtacadoTotal), 0) AS DescontoTotal
    FROM (SELECT SUM(I.PrecoTotal) AS PrecoVendaTotal,
                 ROUND(SUM(I.Quantidade) * MAX(I.PrecoAtacado), 2) AS PrecoAtacadoTotal
            FROM TbOpr_VendaItem I
           WHERE I.cVenda = pVendaId
             AND I.Cancelado = 0
             AND I.PrecoAtacado > 0
             AND I.QuantidadeAtacado > 0
           GROUP BY I.cProduto
          HAVING SUM(I.Quantidade) >= MAX(I.QuantidadeAtacado)) A;
END
GO
