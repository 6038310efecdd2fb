// Hands the command-line arguments to the entry point and returns its result as the process exit
// code.
return await TemplateStarter.EntryPoint.RunAsync(args);
