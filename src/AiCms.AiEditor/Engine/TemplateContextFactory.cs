/*
 * Builds a Scriban TemplateContext whose single global object holds URL and clock helper functions
 * plus the caller's component and global data. Data keys get their first letter lowercased. Values
 * become ScriptObject and ScriptArray trees, recursing through nested dictionaries, enumerables
 * and JsonElement values. The helpers are registered before any data, and data is added only when
 * its name is still free, so the names taken first win.
 */
using System.Text.Json;
using AiCms.ScribanService.Abstractions;
using Scriban;
using Scriban.Runtime;

namespace AiCms.ScribanService.Factories;

/// <summary>
/// 模板上下文工廠實現
/// </summary>
public class TemplateContextFactory : ITemplateContextFactory
{
    public TemplateContext CreateContextFromDictionary(
        Dictionary<string, object> componentData,
        Dictionary<string, Dictionary<string, object>>? globalData = null,
        UrlGenerateContext? urlGenerateContext = null)
    {
        // Without a URL context, the helpers use the defaults: an empty language, an empty host
        // and base path "/".
        urlGenerateContext ??= new UrlGenerateContext();
        
        var scriptObject = new ScriptObject();

        // All three url functions capture this one helper, so they share the same language, host
        // and base path.
        var urlHelper = new CmsUrlHelper(urlGenerateContext);
        
        #region url helpers
        
        scriptObject.Import("url", new Func<string, bool, string>((contentPath, withHost) =>
        {
            return urlHelper.Url(contentPath, withHost);
        }));

        scriptObject.Import("lurl", new Func<string,string?, bool, bool, bool, string>((contentPath, targetLang, withHost, ensureHtmlExtension, ensureLang) =>
        {
            return urlHelper.LangUrl(contentPath, targetLang, withHost, ensureHtmlExtension, ensureLang);
        }));

        // url_page is lurl with no target language, no host, ensureHtmlExtension true and
        // ensureLang false.
        scriptObject.Import("url_page", new Func<string, string>((contentPath) =>
        {
            return urlHelper.LangUrl(contentPath, null, false, true, false);
        }));

        #endregion

        scriptObject.Import("now",new Func<string, string>((format)=>
        {
            if (!string.IsNullOrEmpty(format))
            {
                // A supplied format uses the current culture. An empty format falls back to the
                // invariant culture's default date and time form.
                return DateTime.Now.ToString(format);
            }
            return DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }));

       // Year and month come from local time; the nowUtc variants below use UTC instead.
       scriptObject.Import("nowYear",new Func<int>(()=> DateTime.Now.Year));
       scriptObject.Import("nowMonth",new Func<int>(()=> DateTime.Now.Month));
       
        scriptObject.Import("nowUtc",new Func<string, string>((format)=>
        {
            if (!string.IsNullOrEmpty(format))
            {
                return DateTime.UtcNow.ToString(format);
            }
            return DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }));

        scriptObject.Import("nowUtcYear",new Func<int>(()=> DateTime.UtcNow.Year));
        scriptObject.Import("nowUtcMonth",new Func<int>(()=> DateTime.UtcNow.Month));

        // TryAdd leaves an existing entry in place. A data key that camel-cases to a helper name
        // such as "url" is dropped, and component data wins over global data that has the same
        // name.
        foreach (var kv in componentData)
        {
            string varName = ConvertToCamelCase(kv.Key);
            scriptObject.TryAdd(varName, ConvertValue(kv.Value));
        }

        if (globalData != null)
        {
            foreach (var kv in globalData)
            {
                string varName = ConvertToCamelCase(kv.Key);
                // Each global entry is itself a dictionary, so it becomes a nested ScriptObject.
                // Example: globalData["Site"]["Title"] is reached in templates as site.title.
                scriptObject.TryAdd(varName, ConvertValue(kv.Value));
            }
        }

        var context = new TemplateContext();
        // Pushing the object as a global makes its members resolvable as top-level names in
        // templates.
        context.PushGlobal(scriptObject);
        return context;
    }

    private string ConvertToCamelCase(string str)
    {
        if (string.IsNullOrEmpty(str))
            return str;

        // Only the first character changes: "PageTitle" becomes "pageTitle" and "URL" becomes
        // "uRL". Null or empty keys are returned unchanged.
        return char.ToLower(str[0]) + str.Substring(1);
    }

    private object ConvertValue(object? value)
    {
        if (value == null)
            return null;

        // JsonElement values are unpacked into plain values and script objects so that templates
        // can read their members.
        if (value is JsonElement element)
        {
            return ConvertJsonElement(element);
        }

        // Dictionaries are checked before the general enumerable case because they are enumerable
        // too and would otherwise become arrays of key-value pairs.
        if (value is IDictionary<string, object> dict)
        {
            var scriptObj = new ScriptObject();
            foreach (var kv in dict)
            {
                scriptObj.Add(ConvertToCamelCase(kv.Key), ConvertValue(kv.Value));
            }
            return scriptObj;
        }

        // Strings are excluded because a string is enumerable and would otherwise become an array
        // of characters.
        if (value is System.Collections.IEnumerable enumerable and not string)
        {
            var scriptArray = new ScriptArray();
            foreach (var item in enumerable)
            {
                scriptArray.Add(ConvertValue(item));
            }
            return scriptArray;
        }

        return value;
    }

    private object ConvertJsonElement(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                var scriptObj = new ScriptObject();
                foreach (var property in element.EnumerateObject())
                {
                    scriptObj.Add(ConvertToCamelCase(property.Name), ConvertJsonElement(property.Value));
                }
                return scriptObj;
                
            case JsonValueKind.Array:
                var scriptArray = new ScriptArray();
                foreach (var item in element.EnumerateArray())
                {
                    scriptArray.Add(ConvertJsonElement(item));
                }
                return scriptArray;
                
            case JsonValueKind.String:
                return element.GetString() ?? string.Empty;
                
            case JsonValueKind.Number:
                // Numbers take the narrowest fitting type. For example, 42 becomes int and
                // 5000000000 becomes long. Both 1.5 and 1.0 become double because they fail the
                // integer reads.
                if (element.TryGetInt32(out int intValue))
                    return intValue;
                if (element.TryGetInt64(out long longValue))
                    return longValue;
                return element.GetDouble();
                
            case JsonValueKind.True:
                return true;
                
            case JsonValueKind.False:
                return false;
                
            case JsonValueKind.Null:
                return null;
                
            default:
                // The remaining kind, Undefined, falls back to the element's string form.
                return element.ToString();
        }
    }

    private object ConvertComponentValue(Dictionary<string, object> componentDict)
    {
        if (componentDict.Count == 1 && componentDict.TryGetValue("value", out var simpleValue))
        {
            return ConvertValue(simpleValue);
        }

        return ConvertValue(componentDict);
    }
}
