SELECT COALESCE(MAX(N.Numero), 0)
FROM TbOpr_NotaFiscalPropria N
WHERE N.cEmpresa = @cEmpresa AND N.cNotaFiscalModelo = @cNotaFiscalModelo AND N.Serie = @Serie
