// Helpers of the pages: the plain-text answer of an action shown in an element, and tables filled from
// the JSON of an action.
function send(url, form, target) {
    var options = { credentials: 'same-origin' };
    if (form) {
        options.method = 'POST';
        options.body = new URLSearchParams(new FormData(form));
    }
    return fetch(url, options).then(function (response) { return response.text(); }).then(function (text) {
        if (target) {
            document.getElementById(target).textContent = text;
        }
        return text;
    });
}

function submitForm(form, target) {
    send(form.action, form, target);
    return false;
}

function fillTable(url, tableId, rowsOf, cells) {
    return fetch(url, { credentials: 'same-origin' }).then(function (response) { return response.json(); }).then(function (data) {
        var body = document.querySelector('#' + tableId + ' tbody');
        body.innerHTML = '';
        rowsOf(data).forEach(function (row) {
            var tr = body.insertRow();
            cells(row).forEach(function (cell) {
                var td = tr.insertCell();
                if (cell instanceof Node) {
                    td.appendChild(cell);
                } else {
                    td.textContent = cell == null ? '' : cell;
                }
            });
        });
        return data;
    });
}

function button(label, onclick) {
    var element = document.createElement('button');
    element.type = 'button';
    element.textContent = label;
    element.onclick = onclick;
    return element;
}

function link(label, href) {
    var element = document.createElement('a');
    element.textContent = label;
    element.href = href;
    return element;
}
