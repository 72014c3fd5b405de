// SQLdm Mobile's page script. Elements name what they need in data- attributes, so pages and the
// partials loaded into them work the same way:
//   data-load="url"      the element's content is the HTML the url answers (a partial view);
//   data-chart="url"     the element draws the JSON of Asset/PanelSampling or Asset/Sampling as SVG lines;
//   a[data-message]      a click asks the link's url and shows the text it answers (then reloads the
//                        page when the link also has data-reload).
(function () {
    if (window.sqldmFill)
        return;
    function get(url, done) {
        var request = new XMLHttpRequest();
        request.open("GET", url);
        request.onload = function () { done(request.responseText); };
        request.send();
    }

    function time(value) {
        var match = /Date\((-?\d+)/.exec(value);
        return match ? +match[1] : new Date(value).getTime();
    }

    var colors = ["#1F659F", "#A74A48", "#39A030", "#E89B00", "#6500A8", "#E50091"];

    function chart(element, data) {
        var series = (data && data.metrics) || [], width = 320, height = 120, xs = [], ys = [0];
        series.forEach(function (s) {
            s.values.forEach(function (v) { xs.push(time(v.x)); ys.push(v.y || 0); });
        });
        var top = data && data.yAxisMax ? data.yAxisMax : Math.max.apply(null, ys) || 1;
        var left = Math.min.apply(null, xs), span = (Math.max.apply(null, xs) - left) || 1;
        var svg = '<svg xmlns="http://www.w3.org/2000/svg" width="' + width + '" height="' + height + '" style="border:1px solid #ccc">';
        var legend = "";
        series.forEach(function (s, i) {
            var color = s.lineColor || colors[i % colors.length];
            var points = s.values.map(function (v) {
                return ((time(v.x) - left) / span * (width - 2) + 1).toFixed(1) + "," + (height - 1 - (v.y || 0) / top * (height - 2)).toFixed(1);
            }).join(" ");
            svg += '<polyline fill="none" stroke-width="2" stroke="' + color + '" points="' + points + '"/>';
            var last = s.values.length ? s.values[s.values.length - 1].y : null;
            legend += '<li style="color:' + color + '">' + s.legend + ": " + (last === null ? "-" : Math.round(last * 100) / 100) + "</li>";
        });
        svg += '<text x="2" y="12" font-size="10">' + Math.round(top * 100) / 100 + "</text></svg>";
        element.innerHTML = series.length ? svg + "<ul>" + legend + "</ul>" : "<p>No samples.</p>";
    }

    function fill(root) {
        Array.prototype.forEach.call(root.querySelectorAll("[data-load]"), function (element) {
            var url = element.getAttribute("data-load");
            element.removeAttribute("data-load");
            get(url, function (html) { element.innerHTML = html; fill(element); });
        });
        Array.prototype.forEach.call(root.querySelectorAll("[data-chart]"), function (element) {
            var url = element.getAttribute("data-chart");
            element.removeAttribute("data-chart");
            get(url, function (text) { chart(element, text ? JSON.parse(text) : null); });
        });
    }

    document.addEventListener("click", function (e) {
        var link = e.target.closest && e.target.closest("a[data-message]");
        if (!link)
            return;
        e.preventDefault();
        if (link.getAttribute("data-message") && !confirm(link.getAttribute("data-message")))
            return;
        get(link.href, function (text) {
            alert(text);
            if (link.hasAttribute("data-reload"))
                location.reload();
        });
    });

    // Partials put into the page by other scripts are filled too.
    new MutationObserver(function () { fill(document); }).observe(document.documentElement, { childList: true, subtree: true });
    document.addEventListener("DOMContentLoaded", function () { fill(document); });
    window.sqldmFill = fill;
})();
