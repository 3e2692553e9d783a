# 在远程服务器上执行命令：invokeremote.ps1 服务器 命令 [参数...] 用户名 密码
$server = $args[0]
$command = $args[1]
$arguments = @($args | Select-Object -Skip 2 | Select-Object -SkipLast 2)
$user = $args[$args.Count - 2]
$password = ConvertTo-SecureString $args[$args.Count - 1] -AsPlainText -Force
$credential = New-Object System.Management.Automation.PSCredential($user, $password)
Invoke-Command -ComputerName $server -Credential $credential -ScriptBlock { param($c, $a) & $c @a } -ArgumentList $command, $arguments
