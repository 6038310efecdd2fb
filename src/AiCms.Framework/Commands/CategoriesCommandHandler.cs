/*
 * Prints the server's category tree, one category per line as name and full slug, indenting each
 * level two spaces deeper than its parent, and returns 0.
 */
using AiCms.Framework.Models;
using AiCms.Framework.Services;

namespace AiCms.Framework.Commands;

// categories: the server's category tree, indented
public class CategoriesCommandHandler(IAiCmsApiClient apiClient) : ICommandHandler
{
    public async Task<int> HandleAsync(CommandOptions options)
    {
        Print(await apiClient.GetCategoryTreeAsync(), 0);
        return 0;
    }

    private static void Print(IEnumerable<CategoryTree> categories, int depth)
    {
        foreach (var category in categories)
        {
            Console.WriteLine($"{new string(' ', depth * 2)}{category.Name} ({category.FullSlug})");
            // A null Children list counts as empty, so the recursion ends at leaf categories.
            Print(category.Children ?? [], depth + 1);
        }
    }
}
