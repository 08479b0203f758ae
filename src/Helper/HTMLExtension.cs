/*
 * Two HtmlHelper extensions render markup for Razor views. CoolDropDownListFor evaluates the bound
 * property on the current model and builds a select element, marking the option whose value string
 * equals that property's value. CoolValidationSummary wraps the standard validation summary in an
 * alert div, and only when a model is present and its state has errors.
 */
namespace RazorApp.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Web.Mvc;
    using System.Linq;
    using System.Text;
    using System.ComponentModel.DataAnnotations;
    using System.Web;
    using System.Web.Mvc.Html;
    using System.Web.UI;

    public static class HTMLExtension
    {

        public static MvcHtmlString CoolDropDownListFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, IEnumerable<SelectListItem> Items, bool addEmpty)
        {
            // The compiled expression is run against the model. With a null model the current
            // value becomes "", so only an option whose Value is "" would be marked selected.
            var _func = expression.Compile();
            object _currentValue = htmlHelper.ViewData.Model != null ? (object)_func(htmlHelper.ViewData.Model) : null;
            var _defaultValue = _currentValue != null ? _currentValue.ToString() : "";
            if (addEmpty)
                Items = new[] { new SelectListItem { Text = "", Value = "-1" } }.Concat(Items);

            // The body must be a member access, or this cast throws. For x => x.A.B the name is
            // only "B".
            var _name = ((MemberExpression)expression.Body).Member.Name;
            var _select = new TagBuilder("Select");
            _select.MergeAttribute("id", _name);
            _select.MergeAttribute("name", _name);
            _select.MergeAttribute("data-placeholder", "Select an option...");
            _select.AddCssClass("chzn-select");
            var _options = new StringBuilder();
            foreach (var _item in Items)
            {
                var _option = new TagBuilder("option");
                _option.MergeAttribute("value", _item.Value);
                _option.SetInnerText(_item.Text);
                // Compared as strings. A current value of 5 becomes "5" and selects the item with
                // Value "5".
                if (_item.Value == _defaultValue)
                    _option.MergeAttribute("selected", "selected");
                _options.Append(_option.ToString());
            }
            _select.InnerHtml = _options.ToString();
            return new MvcHtmlString(_select.ToString());
        }

        public static MvcHtmlString CoolValidationSummary(this HtmlHelper htmlHelper)
        {
            // An empty string comes back whenever the model is null, even if ModelState holds
            // errors.
            if (htmlHelper.ViewData.Model != null && !htmlHelper.ViewData.ModelState.IsValid)
            {
                var _validationSummary = htmlHelper.ValidationSummary(false);
                var _alert = new TagBuilder("div");
                _alert.MergeAttribute("style", "float: left; margin-right: .3em;");
                _alert.AddCssClass("ui-icon ui-icon-alert");
                _alert.InnerHtml = "<strong>Please correct these Errors:</strong>" + _validationSummary.ToHtmlString();
                return new MvcHtmlString(_alert.ToString());
            }
            else
                return new MvcHtmlString("");
        }
    }
}
