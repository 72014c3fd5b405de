// SQLdm Mobile's page script. Elements name what they need in data- attributes, so pages and the
// partials loaded into them work the same way:
//   data-load="url"      the element's content is the HTML the url answers (a partial view);
//   data-chart="url"     the element draws the JSON of Asset/PanelSampling or Asset/Sampling as SVG lines;
//   a[data-message]      a click asks the link's url and shows the text it answers (then reloads the
//                        page when the link also has data-reload);
//   data-ajax="url"      a click calls the url (a form posts its fields to it instead) and puts the
//                        answer where data-mode says: "self" in place of the element, "html" into
//                        data-target (the default), "append"/"prepend" at the end/start of data-target,
//                        "toggle" into data-target and swaps the link with its data-alt-url/data-alt-text,
//                        "go" then opens data-next.
(function () {
    function call(url, body, done) {
        var request = new XMLHttpRequest();
        request.open(body == null ? "GET" : "POST", url);
        if (body != null)
            request.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        request.onload = function () { done(request.responseText); };
        request.send(body);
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
            call(url, null, function (html) { element.innerHTML = html; fill(element); });
        });
        Array.prototype.forEach.call(root.querySelectorAll("[data-chart]"), function (element) {
            var url = element.getAttribute("data-chart");
            element.removeAttribute("data-chart");
            call(url, null, function (text) { chart(element, text ? JSON.parse(text) : null); });
        });
    }

    document.addEventListener("click", function (e) {
        var link = e.target.closest && e.target.closest("a[data-message]");
        if (!link)
            return;
        e.preventDefault();
        if (link.getAttribute("data-message") && !confirm(link.getAttribute("data-message")))
            return;
        call(link.href, null, function (text) {
            alert(text);
            if (link.hasAttribute("data-reload"))
                location.reload();
        });
    });

    // The answer goes where the element's data-mode says; the partials it holds are filled.
    function place(el, html) {
        var mode = el.getAttribute("data-mode") || "html";
        var target = el.getAttribute("data-target") ? document.querySelector(el.getAttribute("data-target")) : el;
        if (mode === "self") {
            var parent = el.parentNode;
            el.insertAdjacentHTML("afterend", html);
            parent.removeChild(el);
            fill(parent);
        }
        else if (mode === "go")
            location.href = el.getAttribute("data-next");
        else {
            if (mode === "append")
                target.insertAdjacentHTML("beforeend", html);
            else if (mode === "prepend")
                target.insertAdjacentHTML("afterbegin", html);
            else
                target.innerHTML = html;
            if (mode === "toggle") {
                var url = el.getAttribute("data-ajax"), text = el.textContent;
                el.setAttribute("data-ajax", el.getAttribute("data-alt-url"));
                el.setAttribute("data-alt-url", url);
                el.textContent = el.getAttribute("data-alt-text");
                el.setAttribute("data-alt-text", text);
            }
            fill(target);
        }
    }

    document.addEventListener("click", function (e) {
        var el = e.target.closest && e.target.closest("[data-ajax]:not(form)");
        if (!el)
            return;
        e.preventDefault();
        call(el.getAttribute("data-ajax"), null, function (html) { place(el, html); });
    });

    document.addEventListener("submit", function (e) {
        var form = e.target;
        if (!form.getAttribute("data-ajax"))
            return;
        e.preventDefault();
        var fields = [];
        for (var i = 0; i < form.elements.length; i++) {
            var f = form.elements[i];
            if (f.name && (f.type !== "checkbox" || f.checked))
                fields.push(encodeURIComponent(f.name) + "=" + encodeURIComponent(f.value));
        }
        call(form.getAttribute("data-ajax"), fields.join("&"), function (html) { place(form, html); });
        if (form.getAttribute("data-mode") !== "go")
            form.reset();
    });

    document.addEventListener("DOMContentLoaded", function () { fill(document); });
})();
