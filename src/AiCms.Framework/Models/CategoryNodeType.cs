/*
 * Three category node kinds, numbered from 0 with Page.
 */
namespace AiCms.Framework.Models;

public enum CategoryNodeType
{
    Page,
    List,
    Link
}
