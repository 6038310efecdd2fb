namespace AiCms.Templates.Validation
{
    /// <summary>
    /// Represents aggregated validation results for multiple data sources
    /// </summary>
    public class AggregatedValidationResult
    {
        public List<ValidationResult> Results { get; }

        /// <summary>
        /// Gets whether all validations passed
        /// </summary>
        public bool IsAllValid => Results.All(r => r.IsValid);

        /// <summary>
        /// Gets the total number of errors across all validations
        /// </summary>
        public int TotalErrors => Results.Sum(r => r.Errors.Count);

        /// <summary>
        /// Gets the total number of warnings across all validations
        /// </summary>
        public int TotalWarnings => Results.Sum(r => r.Warnings.Count);

        /// <summary>
        /// Gets the number of validations that were performed
        /// </summary>
        public int ValidatedCount => Results.Count;

        /// <summary>
        /// Gets the number of validations that failed
        /// </summary>
        public int FailedCount => Results.Count(r => !r.IsValid);

        /// <summary>
        /// Gets the number of validations that passed
        /// </summary>
        public int SuccessCount => Results.Count(r => r.IsValid);

        /// <summary>
        /// Creates an aggregated result
        /// </summary>
        public AggregatedValidationResult(List<ValidationResult> results)
        {
            Results = results;
        }

        /// <summary>
        /// Gets a summary string of the aggregated validation
        /// </summary>
        public string GetSummary()
        {
            var lines = new List<string>
            {
                $"Validated {ValidatedCount} item(s): {SuccessCount} passed, {FailedCount} failed",
                $"Total errors: {TotalErrors}, Total warnings: {TotalWarnings}"
            };

            if (!IsAllValid)
            {
                lines.Add("");
                lines.Add("Failed validations:");
                foreach (var result in Results.Where(r => !r.IsValid))
                {
                    lines.Add($"  - {result.DataIdentifier}: {result.Errors.Count} error(s)");
                }
            }

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Gets a detailed report of all validations
        /// </summary>
        public string GetDetailedReport()
        {
            var lines = new List<string>
            {
                new string('=', 80),
                "Aggregated Validation Report",
                new string('=', 80),
                "",
                $"Total Validated: {ValidatedCount}",
                $"Passed: {SuccessCount}",
                $"Failed: {FailedCount}",
                $"Total Errors: {TotalErrors}",
                $"Total Warnings: {TotalWarnings}",
                "",
                new string('=', 80)
            };

            foreach (var result in Results)
            {
                lines.Add("");
                lines.Add(result.GetDetailedReport());
            }

            return string.Join(Environment.NewLine, lines);
        }
    }
}
