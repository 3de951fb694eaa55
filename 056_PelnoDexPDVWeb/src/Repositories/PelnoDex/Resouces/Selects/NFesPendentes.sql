SELECT
    N.cNotaFiscalModelo AS Modelo,
    N.Serie,
    COUNT(*) AS QuantidadeNotas,
    DATEDIFF(CURRENT_DATE, MIN(N.DataEmissao)) AS TotalDias
FROM TbOpr_NotaFiscalPropria N
WHERE N.cEmpresa = @cEmpresa AND N.cNotaFiscalModelo = @cNotaFiscalModelo AND N.IsPDV = 1
  AND N.Estado NOT IN (3, 5, 6, 11)
GROUP BY N.cNotaFiscalModelo, N.Serie
ORDER BY N.Serie
